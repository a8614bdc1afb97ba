using UnityEngine;

/*
 * The world of a game field: each frame finds the track tile the model is over (among the
 * objects carrying GateControl), keeps the last one, and tracks the field's sectors: the field
 * item's curInd is the current sector, and the level is completed with its last sector. The
 * autopilot registers itself here and leaves its roll command in ctl.
 */
public class WorldControl : MonoBehaviour {

	public TileObject curentTile;
	public TileObject lastTile;
	public GameItem curLevel;
	public float ctl = 0;

	private AutoPilot autoPilot;
	private TileObject[] tiles;
	private Context ctx;

	void Update () {
		ctx = Context.getContext();
		if(curLevel == null) return;
		if(curLevel.curSector != null && curLevel.curSector.sectorCompleted && curLevel.curInd >= getSectorCount() - 1) {
			curLevel.levelCompleted = true;
		}
		if(tiles == null) {
			Object[] gates = FindObjectsOfType(typeof(GateControl));
			tiles = new TileObject[gates.Length];
			for(int i = 0; i < gates.Length; i++) {
				tiles[i] = new TileObject(((GateControl)gates[i]).gameObject, curLevel);
			}
		}
		curentTile = null;
		if(ctx.mobj == null) return;
		Vector3 p = ctx.mobj.transform.position;
		for(int i = 0; i < tiles.Length; i++) {
			if(tiles[i].tile == null || tiles[i].tile.collider == null) continue;
			Bounds b = tiles[i].tile.collider.bounds;
			if(p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z) {
				curentTile = tiles[i];
				lastTile = tiles[i];
				break;
			}
		}
	}

	// the number of sectors: one start position each in the field's params
	private int getSectorCount() {
		curLevel.getParamNum("startPos");
		string[] sl = (string[])curLevel.paramsHT["startPos"];
		return sl == null ? 1 : sl.Length / 3;
	}

	// the current sector, counted from 1
	public int getSectorInd() {
		return curLevel.curInd + 1;
	}

	public void setAutoPilot(AutoPilot a) {
		autoPilot = a;
	}

	public AutoPilot getAutoPilot() {
		return autoPilot;
	}
}
