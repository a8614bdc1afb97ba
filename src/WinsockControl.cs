/*
 * Places a wind-sock indicator on a ring around the origin in the model's horizontal direction.
 * Each frame it turns two pivots toward the wind at the model's world position: the horizontal
 * pivot follows the full wind vector and the vertical pivot only its flat part. Start also resets
 * the context's frame-rate fields.
 */
using UnityEngine;

public class WinsockControl : MonoBehaviour {

	private Context ctx;
	private GameObject windCam;
	private GameObject gameCam;
	private GameObject windSock;
	private Transform verRot;
	private Transform horRot;
	private bool fastEnough;
	private int k;
	private Vector3 mpos;
	public int ch1=1;
	public int ch2=2;
	public int deg1=30;
	public int deg2=30;
	void Start () {
		ctx=Context.getContext();
		if(ctx==null){
			return;
		}

		windCam=GameObject.Find("SockCam");
		windSock=GameObject.Find("winsock");
		gameCam=GameObject.Find("GameCamera");

		ctx.fps=100;
		ctx.timeleft=0.0f;
		fastEnough=true;
	}
	
	// Update is called once per frame
	void Update () {
		ctx=Context.getContext();
		if(ctx==null){
			return;
		}
		if(ctx.fps<=15){
			fastEnough=false;
		}
		
		if(ctx.modelObject==null){
			return;
		}
		Vector3 loc=ctx.modelObject.transform.localPosition;
		Vector3 glob=ctx.modelObject.transform.position;
		loc.y=0;
		loc.Normalize();
		// The sock sits 12 units out and 4 down. For example, a model at (3,y,4) gives
		// (7.2,-4,9.6); a model directly above the origin normalizes to zero, leaving the sock at
		// (0,-4,0).
		loc=loc*12;
		loc.y=-4;

		transform.localPosition=loc;
		transform.localScale=new Vector3(0.5f,0.5f,0.5f);

		if(ctx.wind==null){
			return;
		}
		
		Vector3 windVect=ctx.wind.getWindVect(glob);
		float windSpeed=windVect.magnitude;
		// Near-zero wind is replaced by a mostly upward vector so LookRotation always gets a
		// non-zero direction.
		if(windVect.magnitude<0.01){
			windVect=new Vector3(0.01f,1,0);
		}
		windVect.Normalize();
		Quaternion rotation;
		rotation = Quaternion.LookRotation(-windVect,Vector3.up);

		if(verRot==null){
			verRot=transform.Find("ver_mov/ver_rot");
		}
		if(horRot==null){
			horRot=transform.Find("ver_mov/ver_rot/hor_mov/hor_rot");
		}
		if(horRot!=null){
			horRot.transform.rotation=rotation;
		}
		
		windVect.y=0;
		windVect.Normalize();
		rotation = Quaternion.LookRotation(-windVect,Vector3.up);
		
		if(verRot!=null){
			verRot.transform.rotation=rotation;
		}
	}
}
