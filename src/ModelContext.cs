/*
 * Sets up and drives the simulated model's rigidbody. Awake loads per-model parameters into mass,
 * centre of gravity and inertia, fixes the physics rate and hides the "fmodel" renderers. Each
 * frame, Update refreshes the wind and, for cars, the wheels and engine sound. FixedUpdate reports
 * use to the shared Context and, for cars, initialises the wheels once on the first step and then
 * applies steering, drive torque and anti-roll forces. Collisions with a "prop1" collider raise
 * the shared crash flag, which other behaviours read to cut throttle. Other components read the
 * rpm, water and propeller levels through this component's accessors.
 */
using System;
using UnityEngine;
using System.Collections;


public class ModelContext : MonoBehaviour {

	private Context ctx;
	public float  crashFlag;
	public Hashtable wheels = new Hashtable();

	/// <summary>
	/// Hides the inherited Component.transform with a copy cached in Awake.
	/// </summary>
	private Transform    transform;

	//services
	public Rigidbody body;
	/// <summary>
	/// Normalised throttle from 0 to 1. Propeller components write it every physics step, and
	/// PropRender reads it.
	/// </summary>
	public float rpm;


	public Vector3 CG = new Vector3(-0.1f, 0, 0);
	public Vector3 inertiaTensor = new Vector3(0.1f, 0.1f, 0.1f);
	public float mass = 1.0f;
	public float liftCoef = 1.0f;
	public float dragCoef = 1.0f;
	public float inducedDragCoef = 1.0f;

	private Wind wind;

	private GameItem myGA;
	private float mType;

	private float waterLevel;
	private float propLevel;

	/// <summary>
	/// Scale used for water forces. A per-model "waterCoef" parameter can override it in setParams.
	/// </summary>
	private float waterCoef = 20;

	// Use this for initialization
	void Awake () {

		// Clears the shared crash flag and registers this object as the current model before any
		// other setup, so other components find a fresh state.
		ctx = Context.getContext();
		transform = gameObject.transform;

		ctx.crashFlag = 0;
		ctx.modelObject = gameObject;

		// physicsFPS is a field initialiser and is already set here. At 120 this gives a step of
		// 1/120 s, and carInit scales torque and roll-bar forces against the same value.
		Time.fixedDeltaTime = 1/physicsFPS;

		ctx.curItem = ctx.getModelGameItem(ctx.curModel);
		setMyGameItem(ctx.curItem);
		setMType(ctx.curItem.mType);

		// With forceLoadParams, the parameter text is reloaded, from a local resource when one is
		// listed for the product and otherwise from the remote file "params.txt". This happens
		// before setParams reads it.
		if(ctx.forceLoadParams){
			if(ctx.resourceTable[ctx.curItem.productIdentifier] != null){
				ctx.curItem.paramLines = ctx.readResourceText((string)ctx.resourceTable[ctx.curItem.productIdentifier] + "params");
			}
			else{
				ctx.curItem.paramLines =  ctx.getFile(ctx.webAddress, ctx.appID, ctx.curItem.productIdentifier, ctx.curItem.productLocation, "params.txt");
			}
			ctx.curItem.loadParams();
		}

		setParams(ctx.curItem);

		body = this.gameObject.GetComponent<Rigidbody>();

		ctx.mobj = GameObject.Find("fmodel");

		// The body is configured only after setParams, so the defaults declared above apply to any
		// parameter that is missing or rejected.
		this.gameObject.rigidbody.centerOfMass = CG;
		this.gameObject.rigidbody.mass = mass;
		this.gameObject.rigidbody.inertiaTensor = inertiaTensor;
		this.gameObject.rigidbody.inertiaTensorRotation = Quaternion.identity;


		// Passing false sets Renderer.enabled to false, so every renderer under "fmodel" is
		// switched off.
		hideGO(false, GameObject.Find("fmodel"));

		//set all models bounds to recalc
		recalcBounds(this.gameObject);

	}
	
	//reset all bounds of this object
	public void recalcBounds(GameObject go){
		// Recurses depth-first through every child, recalculating bounds on each shared mesh it
		// finds. Objects without a MeshFilter or mesh are skipped, but their children are still
		// visited.
		if(go == null)return;
		MeshFilter mFilter = go.GetComponent<MeshFilter>();
		if(mFilter != null){
			if(mFilter.sharedMesh != null)
			mFilter.sharedMesh.RecalculateBounds();
		}
		
		Transform Ts = go.transform;
		int cnt = Ts.GetChildCount();
		for(int k=0;k<cnt;k++){
			recalcBounds(Ts.GetChild(k).gameObject);
		}
	}

	public GameItem getMyGameItem(){return myGA;}
	public void setMyGameItem(GameItem ga){myGA = ga;}

	/// <summary>
	/// Mass, CG and inertiaTensor are read for the current skill level (curSkill-1 as the index),
	/// while waterCoef always uses index 0. A value is taken only when it is above GameItem.P_ERR
	/// or differs from GameItem.vErr, so missing parameters leave the current defaults.
	/// </summary>
	public void setParams(GameItem gi){

		if(gi == null)return;
		
		float f = 0;

		f = gi.getParamNum("mass", ctx.curSkill-1);
		if(f > GameItem.P_ERR)mass = f;			

		Vector3 v = gi.getParamVect("CG", ctx.curSkill-1);
		if(v != GameItem.vErr)CG = v;

		v = gi.getParamVect("inertiaTensor", ctx.curSkill-1);
		if(v != GameItem.vErr)inertiaTensor = v;

		f = gi.getParamNum("waterCoef", 0);
		if(f > GameItem.P_ERR)waterCoef = f;

	}

	public float getMType(){return mType;}
	public void setMType(float f){mType = f;}

	public float getWaterLevel(){return waterLevel;}
	public void setWaterLevel(float f){waterLevel = f;}

	public float getPropLevel(){return propLevel;}
	public void setPropLevel(float f){propLevel = f;}

	public Wind getWind(){return wind;}
	public void setWind(Wind w){wind = w;}

	// Use this for initialization
	void Start () {
		// A dynamic body starts with an upward velocity of 1 unit per second. Kinematic bodies are
		// left alone.
		if(body.isKinematic)return;
		body.velocity = new Vector3(0, 1.0f, 0);
		if(Context.debugFlag)Debug.Log("model context start"); 
	}

	int updateCount;
	int contactCount;

	// Update is called once per frame
	void Update () {

		ctx = Context.getContext();
		if(ctx == null)return;
		if(ctx.ctl == null)return;

		if(body.isKinematic)return;

		setWind(ctx.wind);

		updateCount++;
		// The counter makes the "fmodel" renderers hide once more on the first frame only, after
		// Awake has hidden them once.
		if(updateCount == 1)hideGO(false, GameObject.Find("fmodel"));

		if(mType == Context.M_CAR)carUpdate();
	}

	void FixedUpdate () {

		// Runs before the car step on every physics tick, whatever the model type.
		ctx.updateModelUse(Time.fixedDeltaTime, body);

		if(mType == Context.M_CAR)carFixedUpdate();

	}

	public float getWaterCoef(){return waterCoef;}

	public void hideFModel(bool hide){

		// Only direct children named "fmodel" are affected, but hideGO then recurses through all
		// of their descendants.
		for(int i = 0; i < this.gameObject.transform.childCount; i++){
			Transform t = this.gameObject.transform.GetChild(i);
			if(t.name == "fmodel"){
				hideGO(hide, this.gameObject.transform.GetChild(i).gameObject);
			}
		}
	}

	public void hideGO(bool hide, GameObject go){
		if(go == null)return;
		if(go.GetComponent<Renderer>() != null){
			go.GetComponent<Renderer>().enabled = hide;
		}
		for(int i = 0; i < go.transform.childCount; i++){
			hideGO(hide, go.transform.GetChild(i).gameObject);
		}
	}

	void OnCollisionStay(Collision collision) {

		if(collision == null)return;
		if(collision.contacts == null)return;
		if(collision.contacts.Length == 0)return;

		// Once a crash is flagged, further contacts are ignored until something else clears
		// ctx.crashFlag.
		if(ctx.crashFlag != 0)return;

		contactCount++;

		for(int i = 0; i < collision.contacts.Length; i++){
			ContactPoint contact = collision.contacts[i];

			// A contact counts as a crash only when one of the two colliders is named "prop1".
			// Other contacts are ignored.
			if(contact.thisCollider.name.Equals("prop1") ||
			   contact.otherCollider.name.Equals("prop1") ){
				if(ctx.crashFlag == 0){
					// This sets the shared Context flag, not the crashFlag field on this
					// component.
					ctx.crashFlag = 1.0f;
				}
			}

		}
	}

	public float getPhysicsFPS(){
		return physicsFPS;
	}

	/// <summary>
	/// Car tuning defaults. carInit replaces each of them from a per-model parameter when one is
	/// present.
	/// </summary>
	private float steerAngle = 45;
	private float extraSteerAngle = 10;
	private float maxTork = 100;
	private float maxSpeed = 20;
	private float deltaSpeed = 5;
	private float steerDiff = 0.9f;
	private float fRollBarForce = 15;
	private float bRollBarForce = 15;
	private float fDrive = 1;
	private float bDrive = 1;
	private float physicsFPS = 120;
	private WheelData LFWheel;
	private WheelData LBWheel;
	private WheelData RFWheel;
	private WheelData RBWheel;
	private GameObject cgo;

	private void carInit(){
		
		string wheelName = "Wheel";
		
		// A wheel name that has no parameter falls back to "Wheel".
		string LFname = myGA.getParamVal("LFname");
		string RFname = myGA.getParamVal("RFname");
		string LBname = myGA.getParamVal("LBname");
		string RBname = myGA.getParamVal("RBname");
		
		if(LFname == null)LFname = wheelName;
		if(RFname == null)RFname = wheelName;
		if(LBname == null)LBname = wheelName;
		if(RBname == null)RBname = wheelName;
		
		LFWheel = new WheelData("LFWheel", LFname, myGA);
		RFWheel = new WheelData("RFWheel", RFname, myGA);
		LBWheel = new WheelData("LBWheel", LBname, myGA);
		RBWheel = new WheelData("RBWheel", RBname, myGA);
		
		// carComplete stays 0 until this runs. It ends at 1 on success or at a negative code for
		// the failing wheel, and a negative value stops carFixedUpdate for good. When several
		// wheels fail, the last check wins, so RB failure gives -4.
		carComplete = 1;
		if( LFWheel.init() < 0)carComplete = -1;
		if( LBWheel.init() < 0)carComplete = -2;
		if( RFWheel.init() < 0)carComplete = -3;
		if( RBWheel.init() < 0)carComplete = -4;
		
		cgo = GameObject.Find("CG");
		if(cgo != null){
			// When a "CG" object exists, the centre of mass is moved to its offset from this
			// object's position, turned into this object's frame, plus the CG parameter. This
			// replaces the value set in Awake.
			gameObject.rigidbody.centerOfMass = Quaternion.Inverse(gameObject.transform.rotation) * (cgo.transform.position - gameObject.transform.position) + CG;
		}
		
		gameObject.rigidbody.inertiaTensor = inertiaTensor;
		
		float f = 0;
		f = myGA.getParamNum("steerAngle", 0);
		if(f > GameItem.P_ERR) steerAngle = f;
		
		f = myGA.getParamNum("extraSteerAngle", 0);
		if(f > GameItem.P_ERR) extraSteerAngle = f;
		
		f = myGA.getParamNum("maxTork", 0);
		if(f > GameItem.P_ERR) maxTork = f;
		
		f = myGA.getParamNum("maxSpeed", 0);
		if(f > GameItem.P_ERR) maxSpeed = f;
		
		f = myGA.getParamNum("deltaSpeed", 0);
		if(f > GameItem.P_ERR) deltaSpeed = f;
		
		f = myGA.getParamNum("steerDiff", 0);
		if(f > GameItem.P_ERR) steerDiff = f;
		
		f = myGA.getParamNum("fRollBarForce", 0);
		if(f > GameItem.P_ERR) fRollBarForce = f;
		
		f = myGA.getParamNum("bRollBarForce", 0);
		if(f > GameItem.P_ERR) bRollBarForce = f;
		
		f = myGA.getParamNum("fDrive", 0);
		if(f > GameItem.P_ERR) fDrive = f;
		
		f = myGA.getParamNum("bDrive", 0);
		if(f > GameItem.P_ERR) bDrive = f;
		
		
		//adapting to current FPS
		maxTork = maxTork * 100 / physicsFPS;
		fRollBarForce = fRollBarForce * 100 / physicsFPS;
		bRollBarForce = bRollBarForce * 100 / physicsFPS;
		
		
		//adapting levels
		if(ctx.curSkill == 1){
			// Skill 1 reduces the steering lock to 40 percent and skill 2 to 70 percent. Other
			// skill levels keep the full parameter value.
			steerAngle = steerAngle * 0.4f;
		}
		
		if(ctx.curSkill == 2){
			steerAngle = steerAngle * 0.7f;
		}
		
		if(ctx.curSkill == 1){
			steerAngle = steerAngle * 1.0f;
		}
		
	}


	private float carComplete;


	void carUpdate(){
		LFWheel.UpdateWheel();
		LBWheel.UpdateWheel();
		RFWheel.UpdateWheel();
		RBWheel.UpdateWheel();

		if(this.gameObject.audio != null){
			pitchCoefMax = 0.6f;
			pitchCoefMin = 0.2f;
			// Throttle fraction (pedal+1)/2 runs from 0 to 1, so pitch goes from 0.2 at idle to
			// 0.8 at full. Sound is muted below 5 percent throttle.
			this.gameObject.audio.pitch = pitchCoefMin + (pedal+1)*0.5f*pitchCoefMax;
			if((pedal+1)*0.5f > 0.05f){
				this.gameObject.audio.mute = false;
			}
			else{
				this.gameObject.audio.mute = true;
			}
		}
	}

	float steer;
	float pedal;
	float groundSpeed;

	void carFixedUpdate(){

		// Initialisation is deferred to the first car physics step rather than done in Awake.
		if(carComplete == 0){
			carInit();
		}
		if(carComplete < 0){
			return;
		}

		float value =  0;

		if(ctx == null) return;
		if(ctx.ctl == null) return;

		//set steer
		steer = ctx.ctl.getAxis(4);

		if(steer >= 0.0f){
			RFWheel.setSteerAngle(steer * (steerAngle+extraSteerAngle) );
			LFWheel.setSteerAngle(steer * steerAngle  );
		}
		else{
			LFWheel.setSteerAngle(steer * (steerAngle+extraSteerAngle) );
			RFWheel.setSteerAngle(steer * steerAngle  );
		}

		// Speed is the magnitude of the whole body velocity, including vertical and sideways
		// motion.
		groundSpeed = this.gameObject.rigidbody.velocity.magnitude;

		// fDrive and bDrive weight torque to the front and back axles. A value of 0 leaves that
		// axle undriven.
		setTorque(fDrive, bDrive);

		antiRollBar(LFWheel, RFWheel, fRollBarForce);
		antiRollBar(LBWheel, RBWheel, bRollBarForce);

		RaycastHit hit;
		// A ray cast straight down from ctx.mobj passes the object it hits to getGX().
		if ((ctx.mType == Context.M_CAR) && Physics.Raycast(ctx.mobj.transform.position, new Vector3(0, -1.0f, 0), out hit)){
			if(ctx.getGX() != null){
				ctx.getGX().setWatObject(hit.collider.gameObject);
			}
		}

	}


	void setTorque(float frontCoef, float backCoef){
		// Axis 3 is the pedal. A crash forces it to -1, which gives a target speed of 0.
		pedal = ctx.ctl.getAxis(3);
		if(ctx.crashFlag > 0){
			pedal = -1.0f;
		}

		float lCoef = 1;
		float rCoef = 1;

		float s = steer;
		if(s > 1.0f)s = 1.0f;
		else if(s < -1.0f)s = -1.0f; 

		// Differential torque split. With steer 0.5 and steerDiff 0.9, s is 0.45, so the left
		// wheels get 1.45 times the torque and the right wheels 0.55. Negative factors are clamped
		// to 0.
		s *= steerDiff;
		lCoef = 1.0f + s;
		rCoef = 1.0f - s; 
		if(lCoef < 0)lCoef = 0;
		if(rCoef < 0)rCoef = 0;

		// Maps the pedal from the range -1..1 to a target speed of 0..maxSpeed. Pedal 0 gives half
		// of maxSpeed.
		float speed =  (pedal+1)*0.5f*maxSpeed;
		LFWheel.setTargetSpeed(speed, deltaSpeed, maxTork*frontCoef*lCoef, groundSpeed);
		RFWheel.setTargetSpeed(speed, deltaSpeed, maxTork*frontCoef*rCoef, groundSpeed);	
		LBWheel.setTargetSpeed(speed, deltaSpeed, maxTork*backCoef*lCoef, groundSpeed);
		RBWheel.setTargetSpeed(speed, deltaSpeed, maxTork*backCoef*rCoef, groundSpeed);	
	}

	void antiRollBar(WheelData WheelL, WheelData WheelR, float AntiRoll) {

		float travelL = 1.0f;
		float travelR = 1.0f;
		WheelHit hit;

		var groundedL = WheelL.getCol().GetGroundHit(out hit);
		if (groundedL) {
			// Travel is the fraction of suspension extension measured from the hit point in the
			// wheel collider's frame. A wheel off the ground counts as fully extended (1).
			travelL = (-WheelL.getCol().transform.InverseTransformPoint(hit.point).y - WheelL.getCol().radius) / WheelL.getCol().suspensionDistance;
		}

		var groundedR = WheelR.getCol().GetGroundHit(out hit);
		if (groundedR) {
			travelR = (-WheelR.getCol().transform.InverseTransformPoint(hit.point).y - WheelR.getCol().radius) / WheelR.getCol().suspensionDistance;
		}

		// The force follows the travel difference. With travelL 0.6, travelR 0.2 and AntiRoll
		// 12.5, it is 5: the left side is pushed down and the right side up. A zero
		// suspensionDistance can give NaN or infinity, which the following checks reset to 0.
		float antiRollForce = (travelL - travelR) * AntiRoll;

		if (Single.IsNaN(antiRollForce)){
			antiRollForce = 0;
		}

		if (Single.IsInfinity(antiRollForce)){
			antiRollForce = 0;
		}

		// Force is applied only to grounded wheels, at each wheel collider's position along its up
		// axis.
		if (groundedL){
			body.AddForceAtPosition(WheelL.getCol().transform.up * -antiRollForce, WheelL.getCol().transform.position);	
		}
		
		if (groundedR){
			body.AddForceAtPosition(WheelR.getCol().transform.up * antiRollForce, WheelR.getCol().transform.position);
		}

	}

	private float pitchCoefMax = 0.6f;
	private float pitchCoefMin = 0.2f;
	private float flipTime = 1.0f;

}
