using UnityEngine;

/*
 * A track tile of a game field (an object carrying GateControl) with the settings the field's
 * params give under the tile's name: "<tile> <entryAxisX> <camMode> <direction>". entryAxisX 1
 * means the model enters along the tile's local x; camMode 1 keeps the follow camera on the
 * tile's centre line; direction is +1 or -1 along the entry axis.
 */
public class TileObject {

	public GameObject tile;
	public float direction = 1;
	private float entryAxisX = 1;
	private float camMode = 0;

	public TileObject(GameObject tile, GameItem field) {
		this.tile = tile;
		if(field == null || field.getParamNum(tile.name, 0) == GameItem.P_ERR) return;
		entryAxisX = field.getParamNum(tile.name, 0);
		camMode = field.getParamNum(tile.name, 1);
		direction = field.getParamNum(tile.name, 2);
	}

	public Vector3 getEntryAxis() {
		if(entryAxisX == 1) return new Vector3(1, 0, 0);
		return new Vector3(0, 0, 1);
	}

	public float getCamMode() {
		return camMode;
	}
}
