/*
 * Enables this object's Water component only while the context's active water id equals myWaterId,
 * toggling it just when the cached state differs.
 */
using UnityEngine;

public class EnableWaterScript : MonoBehaviour
{
	private Water wt;
	private bool state;
	private Context ctx;
	public int myWaterId;

        void Start()
	{
		wt = GetComponent<Water>();
		ctx = Context.getContext();
		// Seeding from the component avoids a redundant first toggle.
		state = wt.enabled;
	}

	void Update() {
		// Called once per frame
		// has to run after aircraft
		if(ctx.getActiveWaterId() == myWaterId) {
			if(state == false) {
				wt.enabled = true;
				state = true;
				if (Context.debugFlag)
					Debug.Log("Water id "+myWaterId+" enabled");
			}
		}
		else {
			if(state) {
				wt.enabled = false;
				state = false;
				if (Context.debugFlag)
					Debug.Log("Water id "+myWaterId+" disabled");
			}
		}
	}

}
