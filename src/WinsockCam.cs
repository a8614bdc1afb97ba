using UnityEngine;

public class WinsockCam : MonoBehaviour
{
	private Context ctx;

	private GameObject windCam;
	public int ch1 = 1;
	public int ch2 = 2;
	public int deg1 = 30;
	public int deg2 = 30;
	private GameObject gameCam;
	private GameObject windSock;
	private Transform target;
	private Transform rot1;
	private Transform rot2;
	private bool fastEnough;
	private int k;
	private Vector3 mpos;

        void Start()
        {
                ctx = Context.getContext();
		if (ctx == null)
                        return;
		windCam = GameObject.Find("SockCam");

		// "winsock" is the actual GameObject, the winsock model is child to it
		// the "joint" is the model. Further down are "ver_mov" etc. under the joint
		windSock = GameObject.Find("winsock");
                if(windSock != null) {
                    target = windSock.gameObject.transform.Find("ver_mov/ver_rot/arm");
                }
		gameCam = GameObject.Find("GameCamera");
		// we turn off and on the camera depending on FPS
		ctx.fps = 100;
		ctx.timeleft = 0;
		fastEnough = true;
	}

	void Update()
	{
		ctx = Context.getContext();
		if (ctx == null)
			return;
		if (ctx.fps <= 23) 
			fastEnough = false;
		if (fastEnough) {
			camera.enabled = true;
			if (!ctx.showWindsock)
				camera.enabled = false;

			if (ctx.curWind == 0)	// wind is Off
				camera.enabled = false;
		}
		else {
			camera.enabled = false;
		}

		if (!camera.enabled) { 
			return;
		}
		float aspect = ((float)Screen.width / Screen.height);
		float invAspect= ((float)Screen.height / Screen.width);
		camera.aspect = 1.0f; 
		float len = 0.3f * invAspect;
		camera.rect = new Rect(0.43f - len, 0.0f, len, len * aspect); 

		// sock camera always look at the sock
        if(windSock != null)
		{
            if (target != null) {
	        Vector3 armPos = target.transform.localPosition;
		armPos = target.transform.parent.TransformPoint(armPos);
   	    	transform.LookAt(armPos);
            }
            else
                transform.LookAt(windSock.transform.localPosition);
		}
		else {
            if(Context.debugFlag)
			Debug.Log("windSock is NULL-------------------y");
		}
	}
}
