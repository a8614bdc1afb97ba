/*
 * Keeps a camera at its parent's origin aimed at the current model from the shared Context, and
 * narrows the field of view as the model gets farther from the world origin so it stays framed.
 * Each frame the near clip plane is also pushed out toward a distant model, except in camera mode
 * CM_OBJECT1.
 */
using UnityEngine;

public class CloseUpCam : MonoBehaviour {

	Context ctx;
	Vector3 mpos;
	Vector3 dir;
	// Use this for initialization
	void Start () {

		// 0dan 2ye cikarildi cunku iki kamera 0 ve 1 kullaniliyordu ve GPS header hatasi aliniyordu
		camera.depth=2;
		camera.nearClipPlane=1;
		camera.farClipPlane=1201;

	}
	
	// Update is called once per frame
	void Update () {

		ctx=Context.getContext();

		// Nothing is done until both the context and its model exist.
		if(ctx==null) {
			return;
		}

		if(ctx.mobj==null) {
			return;
		}


		camera.farClipPlane=1000;
		if(ctx.mobj!=null) {
			if(ctx.camMode!=Context.CM_OBJECT1) {

			Vector3 wpos=ctx.mobj.transform.position;

			float modelDist=wpos.magnitude;

			
			// Beyond 20 units the near plane sits 10 units short of the model, e.g. a model 50
			// units out gives a near plane of 40.
			if(modelDist>20) {
				camera.nearClipPlane=modelDist-10;
			} else {
				camera.nearClipPlane=1;
			}

			} else {
				camera.nearClipPlane=1;
				camera.farClipPlane=1000;
			}
		}

		mpos=ctx.mobj.transform.position;
		float dist=mpos.magnitude;
		// The 0.1 floor keeps the division below finite.
		if(dist<0.1f) {
			dist=0.1f;
		}
		if(dist>0) {
			float cam0FOV=60;
			float extFOV=0;

			
			// Field of view falls inversely with distance: 60 degrees at 1 unit, 2 degrees at 30
			// units.
			float fov=(cam0FOV/dist)+extFOV;
			if(fov<0.1f) {
				fov=0.1f;
			}
			camera.fieldOfView=fov;

			transform.LookAt(mpos);
			transform.localPosition = 0 * mpos;
		} else {

			dir = mpos.normalized;

			transform.localPosition = mpos - 10 * dir;
			transform.LookAt(mpos);
		}
	}
}
