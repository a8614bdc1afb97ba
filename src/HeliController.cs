/*
 * Flies a rigidbody helicopter model from controller axes on each physics step. It estimates
 * velocity from the change in position, applies wind drag, and steers stored rotor-disc and tail
 * vectors toward the stick input with damping and a tilt limit. Those vectors and the throttle
 * then become thrust and torques, while the rotor transforms are spun and faded and fire inputs
 * spawn a projectile. Start caches the shared context, rigidbody and child transforms and loads
 * tuning through setParams before FixedUpdate runs. A crash flag set by OnCollisionStay cuts
 * throttle and control.
 */
using System;
using UnityEngine;


public class HeliController:MonoBehaviour{
	public float cyclicCoef=1;
	public float tailCoef=6;
	
	public float thrustCoef=2;
	public float pitchCoefAudio=1;
	
	private Context ctx;
	private Controller ctl;
	private GameObject heliObj;
	private Rigidbody heliBody;
	private Vector3 heliPos;
	
	/// <summary>
	/// An x of 999 marks the value as unset, so the first FixedUpdate copies the current position
	/// and the first velocity comes out as zero.
	/// </summary>
	private Vector3 oldPos=new Vector3(999,0,0);
	private Vector3 speedVect;
	
	private Vector3 movedUp=new Vector3(0,-1,0);
	
	private Vector3 mainDir=new Vector3(0,1,0);
	private Vector3 tailDir=new Vector3(1,0,0);
	
	/// <summary>
	/// Rest directions in local space; the flybar limits in FixedUpdate pull the steered vectors
	/// back toward these.
	/// </summary>
	private Vector3 mainDirParam=new Vector3(0,1,0);
	private Vector3 tailDirParam=new Vector3(1,0,0);
	
	
	
	
	private Vector3 vForce;
	private Vector3 fForce;
	private Vector3 hForce;
	private Vector3 rForce;
	
	private Vector3 gForce=new Vector3(0,-4.81f,0);
	
	public float cyclicDampCoef=10;
	public float tailDampCoef=6;
	
	
	private Transform transMainRot1;  //rotor rotation transforms
	private Transform transMainRot2;
	private Transform transTailRot1;
	
	public float pitchCoefThrust=2.1f;
	public float pitchThrustSpd=10;
	private float pitchThrust=1;
	private float pTemp2=1;
	
	private Vector3 speedVectHor=new Vector3(0,0,0);
	public float cyclicMix=0.2f;
	public float transLiftCoef=2.2f;
	public float transLiftSpeed=5;
	public float flybarTiltAngle=30;
	
	/////////////////////////////////////////////
	/// right heli
	/////////////////////////////////////////////

	private Transform rotorBlades1;
	private Transform rotorDisk1;
	private Transform rotorHead1;
	
	private Transform tailDisk1;
	private Transform tailBlades1;
	
	//left heli

	private Transform rotorBlades2;
	private Transform rotorDisk2;
	private Transform rotorHead2;
	
	private Transform tailDisk2;
	private Transform tailBlades2;

	public float fixedPithFlag=0;
	private float mix;
	private float speed;
	private float transLift;
	private float thrust;
	private float rot;

	public float coningCoef=1;
	
	public GameObject rocket;
	private float fireKey=0;

	private int k=0;
	
	private float airSpeed;
	
	private Vector3 worldSpeedVect;
	private Vector3 worldDragVect=new Vector3(0,0,0);
	private Vector3 worldDragPos=new Vector3(0,0,0);
	private Vector3 localDragPos=new Vector3(0,0,0);
	private float dragCoef=1;
	
	private float groundSpeed;
	
	void Start(){
		ctx=Context.getContext();
		ctx.modelObject=this.gameObject;
		
		// The first child is published to the shared context alongside the model object itself.
		ctx.mobj=this.transform.GetChild(0).gameObject;
		
		ctl=ctx.ctl;
		ctx.crashFlag=0;
		
		heliObj=gameObject;
		heliBody = heliObj.GetComponent<Rigidbody>();
		
		transMainRot1 = transform.Find("body/Rotor1A/Rotor1B");
		transMainRot2 = transform.Find("body/Rotor2A/Rotor2B");
		transTailRot1 = transform.Find("body/Rotor3A/Rotor3B");
		
		if(rotorBlades1==null){
			rotorBlades1=transform.Find("body/rotorBlades_mov/rotorBlades_rot");
		}
		if(rotorHead1==null){
			rotorHead1=transform.Find("body/rotorHead_mov/rotorHead_rot");
		}
		if(rotorDisk1==null){
			rotorDisk1=transform.Find("body/rotorDisk_mov/rotorDisk_rot");
		}
		if(tailBlades1==null){
			tailBlades1=transform.Find("body/tailBlades_mov/tailBlades_rot");
		}
		if(tailDisk1==null){
			tailDisk1=transform.Find("body/tailDisk_mov/tailDisk_rot");
		}
		
		if(rotorBlades2==null){
			rotorBlades2=transform.Find("body/rotorBlades1_mov/rotorBlades1_rot");
		}
		if(rotorHead2==null){
			rotorHead2=transform.Find("body/rotorHead1_mov/rotorHead1_rot");
		}
		if(rotorDisk2==null){
			rotorDisk2=transform.Find("body/rotorDisk1_mov/rotorDisk1_rot");
		}
		if(tailBlades2==null){
			tailBlades2=transform.Find("body/tailBlades1_mov/tailBlades1_rot");
		}
		if(tailDisk2==null){
			tailDisk2=transform.Find("body/tailDisk1_mov/tailDisk1_rot");
		}
		
		// Seeding oldPos here keeps the first velocity estimate from treating the spawn point as a
		// jump from the sentinel value.
		heliPos=heliObj.transform.localPosition;

		oldPos=heliPos;
		
		// Fixed small inertia and a centred mass make the added torques act directly rather than
		// depending on the mesh's shape.
		heliBody.inertiaTensor=new Vector3(0.05f,0.05f,0.05f);
		heliBody.inertiaTensorRotation=Quaternion.identity;
		heliBody.centerOfMass=new Vector3(0,0,0);
		
		mainDir=heliObj.transform.TransformDirection(mainDirParam);
		tailDir=heliObj.transform.TransformDirection(tailDirParam);
		
		// These assignments overwrite the inspector values for cyclicMix and transLiftCoef before
		// setParams runs; setParams does not reload either of them.
		cyclicMix=-0.1f;
		transLiftCoef=0.3f;
		
		GameObject fmodel;
		
		GameItem gi=ctx.getModelGameItem(ctx.curModel);
		
		
		//load params if necessary:
		if(ctx.forceLoadParams){
			// Parameter text comes from a bundled resource when the table has an entry for this
			// product, otherwise it is fetched as params.txt.
			if(ctx.resourceTable[gi.productIdentifier]!=null){
				gi.paramLines=ctx.readResourceText((string)ctx.resourceTable[gi.productIdentifier]+"params");
			}else{
				gi.paramLines=ctx.getFile(ctx.webAddress,ctx.appID,gi.productIdentifier,gi.productLocation,"params.txt");
			}
			gi.loadParams();
		}
		setParams(gi);
	}
	
	/// <summary>
	/// Each tuning value is looked up for the current skill level (curSkill-1) and replaces the
	/// field only when it is above GameItem.P_ERR, so missing entries keep their existing values. A
	/// missing dragCenter falls back to (0,0.02,0), just above the model origin.
	/// </summary>
	public void setParams(GameItem gi){
		if(gi==null){
			return;
		}
		float val=0;
		
		val=gi.getParamNum("cyclicCoef",ctx.curSkill-1);
		if(val>GameItem.P_ERR){
			cyclicCoef=val;
		}
		
		val=gi.getParamNum("tailCoef",ctx.curSkill-1);
		if(val>GameItem.P_ERR){
			tailCoef=val;
		}
		
		val=gi.getParamNum("coningCoef",ctx.curSkill-1);
		if(val>GameItem.P_ERR){
			coningCoef=val;
		}

		val=gi.getParamNum("thrustCoef",ctx.curSkill-1);
		if(val>GameItem.P_ERR){
			thrustCoef=val;
		}
		
		val=gi.getParamNum("pitchCoefThrust",ctx.curSkill-1);
		if(val>GameItem.P_ERR){
			pitchCoefThrust=val;
		}
		
		val=gi.getParamNum("pitchThrustSpd",ctx.curSkill-1);
		if(val>GameItem.P_ERR){
			pitchThrustSpd=val;
		}
		
		Vector3 vect=gi.getParamVect("dragCenter",0);
		if(vect==GameItem.vErr){
			localDragPos=new Vector3(0,0.02f,0);
		}else{
			localDragPos=vect;
		}
		val=gi.getParamNum("dragCoef",0);
		if(val>GameItem.P_ERR){
			dragCoef=val;
		}

		if(Context.debugFlag){
			Debug.Log("---setParams-------->cyclicCoef="+cyclicCoef);

		}
	}

	void Update(){
		// The button press is latched here because GetButtonDown is polled per rendered frame;
		// FixedUpdate consumes and clears the latch.
		if(Input.GetButtonDown("Fire1")){
			fireKey=1;
		}
	}

	void FixedUpdate(){
		ctl=ctx.ctl;

		if(ctx==null){
			return;
		}	
	
		if(heliObj==null){
			return;
		}
		if(ctl==null){
			return;
		}
		
		ctx.updateModelUse(Time.deltaTime,heliBody);
		
		float thrC=ctl.getAxis(3);
		float ctrl=1;
		

		// After a crash the audio is muted, throttle is forced to -1 and ctrl=0 disables every
		// force, torque and rotor spin below.
		if(ctx.crashFlag>0){
			if(gameObject.audio!=null){
				gameObject.audio.mute=true;
			}
			thrC=-1;
			ctrl=0;
		}
		
		heliPos=heliObj.transform.localPosition;
		
		if(oldPos.x==999){
			oldPos=heliPos;
		}
		
		float dt=0.016f;
		
		dt=Time.deltaTime;
		if(dt==0){
			dt=0.016f;
		}
		// This is oldPos minus the current position, so the vector points opposite to the motion;
		// both the drag force and the later speeds use this sign.
		speedVect.x=(oldPos.x-heliPos.x)/dt;
		speedVect.y=(oldPos.y-heliPos.y)/dt;
		speedVect.z=(oldPos.z-heliPos.z)/dt;
		
		groundSpeed=speedVect.magnitude;
		
		if(ctx.wind!=null){
			// Removing the wind gives air-relative velocity; drag scales linearly with airspeed
			// (0.1*dragCoef per unit) and is applied at dragCenter so an offset can add a torque.
			speedVect=speedVect-ctx.wind.getWindVect(heliPos);
			airSpeed=speedVect.magnitude;
			
			worldDragVect=speedVect;
			worldDragVect.Normalize();
			worldDragVect=worldDragVect*airSpeed*0.1f*dragCoef;
			
			worldDragPos=heliObj.transform.TransformPoint(localDragPos);
			heliBody.AddForceAtPosition(worldDragVect,worldDragPos);
		}
		
		oldPos=heliPos;
		
		speedVect=heliObj.transform.InverseTransformDirection(speedVect);
		
		speed=speedVect.magnitude;
		
		speedVectHor=speedVect;
		speedVectHor.y=0;
		// Translational lift grows with horizontal speed up to transLiftSpeed, then stays flat.
		// With transLiftSpeed=5 and transLiftCoef=0.3, a speed of 2 gives 0.12 and any speed of 5
		// or more gives 0.3.
		transLift=speedVectHor.magnitude;
		
		if(transLift>transLiftSpeed){
			transLift=transLiftSpeed;
		}
		
		transLift=transLift/transLiftSpeed*transLiftCoef;
		
		// Vertical body speed is clamped to ±pitchThrustSpd and scaled. For example, y=-4 with
		// pitchThrustSpd=10 and pitchCoefThrust=2.1 gives -0.84.
		pitchThrust=speedVect.y;
		
		if(pitchThrust>0&&pitchThrust>pitchThrustSpd){
			pitchThrust=pitchThrustSpd;
		}
		if(pitchThrust<0&&pitchThrust<-pitchThrustSpd){
			pitchThrust=-pitchThrustSpd;
		}
		pitchThrust=pitchThrust/pitchThrustSpd;
		pitchThrust=pitchThrust*pitchCoefThrust;
		
		
		Vector3 upHeli=heliObj.transform.InverseTransformDirection(Vector3.up);
		
		// The tilt of world-up in body space produces restoring torques proportional to coningCoef
		// that level the body.
		float roll=-upHeli.x*1*coningCoef;   //heli coning
		float pitch=upHeli.z*1*coningCoef;
		
		Vector3 newVect= heliObj.transform.InverseTransformDirection(mainDir);
		
		// Each step decays the disc tilt by cyclicDampCoef*dt and pushes it by the stick axes, so
		// the disc settles back to level when the stick is released.
		newVect.x=newVect.x*1-newVect.x*cyclicDampCoef*Time.deltaTime+ctl.getAxis(2)*3*cyclicCoef*Time.deltaTime;
		newVect.z=newVect.z*1-newVect.z*cyclicDampCoef*Time.deltaTime- ctl.getAxis(1)*3*cyclicCoef*Time.deltaTime;
		
		newVect.Normalize();
		
		// flybar factor start		
		float angle;
		angle=Vector3.Angle(newVect,mainDirParam);
		// The flybar limit pulls the disc part of the way back toward rest. With angle 40 and a
		// limit of 30, the vector is lerped a quarter of the way (10/40).
		if(angle>flybarTiltAngle){
			newVect=Vector3.Lerp(newVect,mainDirParam,(angle-flybarTiltAngle)/angle);
		}
		//flybar factor end		
		
		float nX=newVect.x;
		float nZ=newVect.z;
		
		mainDir=heliObj.transform.TransformDirection(newVect);
		
		newVect= heliObj.transform.InverseTransformDirection(tailDir);
		newVect.z=newVect.z*1-newVect.z*tailDampCoef*Time.deltaTime-ctl.getAxis(4)*6*Time.deltaTime;
		newVect.Normalize();
		
		// The tail vector's z deflection becomes the yaw torque input; it is read before the
		// 20-degree limit below is applied.
		float nY=newVect.z;
		
		angle=Vector3.Angle(newVect,tailDirParam);
		if(angle>20){ //flybar internal tail factor
			newVect=Vector3.Lerp(newVect,tailDirParam,(angle-20)/angle);
		}
		tailDir=heliObj.transform.TransformDirection(newVect);	
		
		Vector3 flagVect=heliObj.transform.InverseTransformDirection(movedUp);
		
		// Stick deflection on either cyclic axis changes collective by cyclicMix; Start sets
		// cyclicMix to -0.1, so the mix reduces thrust.
		mix=(Math.Abs(ctl.getAxis(1))+Math.Abs(ctl.getAxis(2)))*cyclicMix;
		float ctp=1;
		if(fixedPithFlag==0){
			// Collective pitch mode: throttle runs from -1 to 1 and can give negative thrust. For
			// example, thrC=0.5 with thrustCoef=2 and mix=0 gives 9.81. Math.Sign makes
			// translational lift add in the direction of the current thrust.
			thrust=9.81f*thrC*(thrustCoef+thrustCoef*mix);
			thrust=thrust+9.81f*pitchThrust;
			thrust=thrust+Math.Sign(thrust)*9.81f*transLift;
	
			if(heliObj.audio!=null){
				heliObj.audio.pitch=1+thrC*thrustCoef*0.1f*pitchCoefAudio;
			}
		}else{
			// Fixed-pitch mode maps throttle -1..1 onto 0..1 (thrC=0 gives 0.5), and values under
			// 0.1 cut thrust to zero.
			ctp=(thrC+1*fixedPithFlag)/2;
			if(ctp<0.1f){
				ctp=0;
			}
			thrust=9.81f*ctp*(thrustCoef+thrustCoef*mix);
			thrust=thrust+9.81f*pitchThrust*ctp;
			thrust=thrust+Math.Sign(thrust)*9.81f*transLift*ctp;
	
			if(heliObj.audio!=null){
				heliObj.audio.pitch=1+thrC*thrustCoef*0.1f*pitchCoefAudio;
			}
		
		}
		thrust=thrust*ctrl;
		
		vForce=new Vector3(0,thrust,0);
		
		if(ctrl==1){
			heliBody.AddRelativeForce(vForce);
		}
		
		// Disc x tilt drives roll-axis torque with gain 20 and z tilt drives pitch-axis torque
		// with gain 10, each plus the coning correction.
		hForce=new Vector3(nZ*20+pitch,0,0);
		if(ctrl==1){
			heliBody.AddRelativeTorque(hForce);
		}
		hForce=new Vector3(0,0,-nX*10+roll);
		if(ctrl==1){
			heliBody.AddRelativeTorque(hForce);
		}
		
		rForce=new Vector3(0,-nY*tailCoef*2,0);
		if(ctrl==1){
			heliBody.AddRelativeTorque(rForce);
		}
		
		// The spin step is scaled by deltaTime; in fixed-pitch mode it also grows with throttle,
		// from 0.6 times the base step at ctp=0 to 1.6 times at ctp=1.
		rot =23.0776f*Time.deltaTime;
		
		if(fixedPithFlag==1){
			rot=(rot*(ctp+0.1f))+rot*0.5f;
		}
		rot=ctrl*rot;
		
		if(transMainRot1!=null){
			transMainRot1.RotateAroundLocal(new Vector3(0,1,0),-rot);
		}
		if(transMainRot2!=null){
			transMainRot2.RotateAroundLocal(new Vector3(0,1,0),rot);
		}
		if(transTailRot1!=null){
			transTailRot1.RotateAroundLocal(new Vector3(0,1,0),rot);
		}
		
		/////////////////////////////////////////////
		/// right heli rotation
		/////////////////////////////////////////////
		
		if(rotorBlades1!=null){
			rotorBlades1.RotateAroundLocal(new Vector3(0,1,0),rot);
		}
		if(rotorHead1!=null){
			rotorHead1.RotateAroundLocal(new Vector3(0,1,0),rot);
		}
		if(rotorDisk1!=null){
			rotorDisk1.RotateAroundLocal(new Vector3(0,1,0),rot*0.7f);
		}
		if(tailBlades1!=null){
			tailBlades1.RotateAroundLocal(new Vector3(0,0,1),rot);
		}
		if(tailDisk1!=null){
			tailDisk1.RotateAroundLocal(new Vector3(0,0,1),rot);
		}		
		
		/////////////////////////////////////////////
		/// left heli rotation
		/////////////////////////////////////////////
		
		
		if(rotorBlades2!=null){
			rotorBlades2.RotateAroundLocal(new Vector3(0,1,0),-rot);
		}
		if(rotorHead2!=null){
			rotorHead2.RotateAroundLocal(new Vector3(0,1,0),-rot);
		}
		if(rotorDisk2!=null){
			rotorDisk2.RotateAroundLocal(new Vector3(0,1,0),-rot*0.7f);
		}
		if(tailBlades2!=null){
			tailBlades2.RotateAroundLocal(new Vector3(0,0,1),-rot);
		}
		if(tailDisk2!=null){
			tailDisk2.RotateAroundLocal(new Vector3(0,0,1),-rot);
		}			
		
		
		/////////////////////////////////////////////
		/// disk transparency
		/////////////////////////////////////////////			
		
		float td=0.2f-Math.Abs(thrC)*0.1f;
		
		if(fixedPithFlag==1){	
			td=0.2f-(thrC+1)*0.05f;
		}
		
		td=td*0.75f;
			
		
		if(fixedPithFlag==1){	
			if((thrC+1)>0.2){
				setTransp(rotorBlades1,td*0.7f);
				setTransp(rotorHead1,td*1.6f);
				setTransp(rotorDisk1,td);
				setTransp(tailDisk1,td);
				setTransp(tailBlades1,td*0.4f);
				
				setTransp(rotorBlades2,td*0.7f);
				setTransp(rotorHead2,td*1.6f);
				setTransp(rotorDisk2,td);
				setTransp(tailDisk2,td);
				setTransp(tailBlades2,td*0.4f);
			}else{
				// With fixed-pitch throttle near its bottom, blades are drawn solid and discs are
				// hidden, showing the rotor as stopped.
				setTransp(rotorBlades1,1);
				setTransp(rotorHead1,1);
				setTransp(rotorDisk1,0);
				setTransp(tailDisk1,0);
				setTransp(tailBlades1,1);
				
				setTransp(rotorBlades2,1);
				setTransp(rotorHead2,1);
				setTransp(rotorDisk2,0);
				setTransp(tailDisk2,0);
				setTransp(tailBlades2,1);
			}
		}
		
		
		if(fixedPithFlag==0){	
			setTransp(rotorBlades1,td*0.7f);
			setTransp(rotorHead1,td*1.6f);
			setTransp(rotorDisk1,td);
			setTransp(tailDisk1,td);
			setTransp(tailBlades1,td*0.4f);
			setTransp(rotorBlades2,td*0.7f);
			setTransp(rotorHead2,td*1.6f);
			setTransp(rotorDisk2,td);
			setTransp(tailDisk2,td);
			setTransp(tailBlades2,td*0.4f);
		}
		
		//if disk is turned off
		
		if(ctrl==0){	
			setTransp(rotorBlades1,1);
			setTransp(rotorHead1,1);
			setTransp(rotorDisk1,0);
			setTransp(tailDisk1,0);
			setTransp(tailBlades1,1);
			setTransp(rotorBlades2,1);
			setTransp(rotorHead2,1);
			setTransp(rotorDisk2,0);
			setTransp(tailDisk2,0);
			setTransp(tailBlades2,1);
		}
		
		// Three independent triggers can fire: the latched button, the context flag and controller
		// axis 5. Each one is cleared before firing, so it spawns only once.
		if(fireKey==1){
			fireKey=0;
			if(Context.debugFlag){
				Debug.Log("Bomb key pressed");
			}
			fire();
		}
		if(ctx.fire){
			ctx.fire=false;
			fire();
			
		}
		
		if(ctx.ctl.getAxis(5)==1){
			if(Context.debugFlag){
				Debug.Log(""+ctx.ctl.getAxis(5));
			}
			ctl.setAxis(5,0);
			fire();
		}
		
	}

	/// <summary>
	/// Writes alpha into the material colour of each direct child of tr; deeper descendants are not
	/// touched. Reading renderer.material gives each renderer its own material instance.
	/// </summary>
	public void setTransp(Transform tr,float t){
		if(tr==null){
			return;
		}
		
		Transform tmp;
		for(int i=0;i<tr.childCount;i++){
			tmp=tr.GetChild(i);
			MeshFilter mf=tmp.gameObject.GetComponent<MeshFilter>();
			Color col=mf.renderer.material.color;
			col.a=t;
			mf.renderer.material.SetColor ("_Color", col);
		}
	}
	
	public void fire(){
		Quaternion spawnRotation=Quaternion.identity;	
		Vector3 dir=new Vector3(0,-1,0);
		
		// The projectile spawns at the model's pivot with its rotation, then is set to skip
		// collisions with every object tagged tag1 so it does not hit them.
		GameObject rocketClone=(GameObject)Instantiate(rocket,transform.position,transform.rotation);
		
		if(Context.debugFlag){
			Debug.Log("==fire========");
		}
		
		GameObject[] gos;
		gos=GameObject.FindGameObjectsWithTag("tag1");
	
		foreach(GameObject go in gos){
			Physics.IgnoreCollision(rocketClone.collider,go.collider);
		}
		
		// Launch velocity is (15,2,0) in the model's local axes, converted to world space.
		rocketClone.rigidbody.velocity=transform.TransformDirection(15,2,0);
	}
	
	void OnCollisionStay(Collision collision){
		if(ctx.crashFlag>0){
			return;
		}
		// Only the first contact point is examined. A rotor collider touching FloorCube, or
		// touching anything while crashTest is set, marks a crash.
		ContactPoint c=collision.contacts[0];
		
		if((c.thisCollider).name.Equals("mainrotor")||(c.thisCollider).name.Equals("mainrotor1")){
		
			if(ctx.crashTest){
				ctx.crashFlag=1;
			}
			
			if((c.otherCollider).name.Equals("FloorCube")){
				ctx.crashFlag=1;
			}
		}
	}
	
	/// <summary>
	/// Recursively logs each descendant with an arrow prefix that grows one step per depth level.
	/// </summary>
	void printNodes(Transform t,string s){
		foreach(Transform child in t){
			if(Context.debugFlag){
				Debug.Log(s+"Transform="+child.name+" object="+child.gameObject.name);
			}
			
			printMeshes(child);
			printNodes(child.transform,s+"------>");
		}
	}
	void printMeshes(Transform t){
		MeshFilter[] meshes;
		
		Component[] compList=t.GetComponents (typeof(MeshFilter));
		int k=0;
		meshes=new MeshFilter[compList.Length];
		foreach(var s in compList){
			meshes[k]=(MeshFilter)s;
			if(Context.debugFlag){
				Debug.Log("transform="+t.name+" mesh="+s.name+" "+k);
			}
			k++;
		}
	}
	
	void printComponents(GameObject go){
		MeshFilter[] meshes;
		
		Component[] compList=go.rigidbody.GetComponents (typeof(MeshFilter));
		
		meshes=new MeshFilter[compList.Length];
		int k=0;
		foreach(var s in compList){
			if(Context.debugFlag){
				Debug.Log("object="+go.name+" comp="+s.name+" comp type="+s.GetType().ToString()+" "+k);
			}
			k++;
		}
	}
}
