

/*
 * Builds a Unity wheel collider on a new child of the gear and, on each physics step, steers tail
 * or nose gear and sets brake and motor torque from the model's throttle. Start reads parameter
 * overrides through pr and sets the gear type from the object name. It then measures a default
 * wheel radius and creates the child collider. It also fetches the root ModelControl and its
 * receivers. FixedUpdate needs the wc and mctx that Start sets, and fetches receivers again on any
 * step where they are still null.
 */
using UnityEngine;


public class BasicGear : PhysicsPart
{
	private float mainGearBSpeed;
	private float mainGearBounce;
	private float mainGearDamping = 100.0f;
	private float mainGearFSpeed = 10.0f;
	private float mainGearFriction = 0.08f;
	private float mainGearFrictionOrt = 1.1f;
	private float mainGearSpring = 100.0f;
	private float tailGearBounce = 0.6f;
	private float tailGearControlChannel = 3.0f;
	private float tailGearFriction = 0.08f;
	private float tailGearFrictionOrt = 1.1f;
	private float tailGearSpring = 100.0f;
	private float tailGearTurnRatio = 1.0f;
	private float noseGearBounce = 0.6f;
	private float noseGearControlChannel = 3.0f;
	private float noseGearFriction = 0.08f;
	private float noseGearFrictionOrt = 1.1f;
	private float noseGearSpring = 100.0f;
	private float noseGearTurnRatio = 1.0f;
	private MeshCollider mc;
	
	private WheelCollider wc;
	
	SimPart[] receivers;
	private float gearType;
	private float jointDampCoef;
	private float jointSpringConst = 300.0f;	
	private float brakeTorque = 0.25f;
		
	private ControlDataInterface[] parts_;
	
	public ControlDataInterface[] parts
	{
		get{return parts_;}
		set{parts_ = value;}
	}
	
	
	void Start ()
	{
		// Each field's initial value is passed to pr.getParamNum along with its name, and the
		// result replaces the field.
		mainGearBSpeed = pr.getParamNum(mainGearBSpeed,"mainGearBSpeed");
		mainGearBounce = pr.getParamNum(mainGearBounce,"mainGearBounce");
		mainGearDamping = pr.getParamNum(mainGearDamping,"mainGearDamping");
		mainGearFSpeed = pr.getParamNum(mainGearFSpeed,"mainGearFSpeed");
		mainGearFriction = pr.getParamNum(mainGearFriction,"mainGearFriction");
		mainGearFrictionOrt = pr.getParamNum(mainGearFrictionOrt,"mainGearFrictionOrt");
		mainGearSpring = pr.getParamNum(mainGearSpring,"mainGearSpring");
		tailGearBounce = pr.getParamNum(tailGearBounce,"tailGearBounce");
		tailGearControlChannel = pr.getParamNum(tailGearControlChannel,"tailGearControlChannel");
		tailGearFriction = pr.getParamNum(tailGearFriction,"tailGearFriction");
		tailGearFrictionOrt = pr.getParamNum(tailGearFrictionOrt,"tailGearFrictionOrt");
		tailGearSpring = pr.getParamNum(tailGearSpring,"tailGearSpring");

		tailGearTurnRatio = pr.getParamNum(tailGearTurnRatio, "tailGearTurnRatio");
		noseGearBounce = pr.getParamNum(noseGearBounce,"noseGearBounce");
		noseGearControlChannel = pr.getParamNum(noseGearControlChannel,"noseGearControlChannel");
		noseGearFriction = pr.getParamNum(noseGearFriction,"noseGearFriction");
		noseGearFrictionOrt =
		pr.getParamNum(noseGearFrictionOrt,"noseGearFrictionOrt");
		noseGearSpring = pr.getParamNum(noseGearSpring,"noseGearSpring");
		noseGearTurnRatio = pr.getParamNum(noseGearTurnRatio,"noseGearTurnRatio");
		// Any other object name leaves gearType at 0, so FixedUpdate applies no steering to that
		// gear.
		if (this.gameObject.name == "maingear1") gearType = 1;
		if (this.gameObject.name == "maingear2") gearType = 1;
		if (this.gameObject.name == "tailgear") gearType = 2;
		if (this.gameObject.name == "nosegear") gearType = 3;
	
		
		// This collider exists only so its starting radius can be read, and it is destroyed at
		// once. The collider that is kept, on the child object, is given that same radius.
		wc = this.gameObject.AddComponent<WheelCollider>();
		wc.center = new Vector3(0,0,0);
		float radius = wc.radius;
		
		Destroy(wc);
		
		
		
		//add simulated wheel coliider object
		Transform t = transform;
		
		GameObject colgear = new GameObject();
		colgear.name = transform.name + "-col";
		colgear.transform.position = t.position;
		colgear.transform.rotation = t.rotation;
		colgear.transform.parent = t;
		// The child is turned 90 degrees about Y relative to the gear, so the wheel collider's
		// axes are a quarter turn from the gear's own.
		colgear.transform.localEulerAngles = new Vector3(0,90,0);
		colgear.AddComponent<WheelCollider>();
		wc = colgear.GetComponent<WheelCollider>();
		
		wc.radius = radius * 1.0f;
		wc.mass = 0.011f;
		
		wc.brakeTorque = brakeTorque;
		JointSpring js;
		js = new JointSpring();
		js.spring = jointSpringConst;
		js.damper = jointDampCoef;
		js.targetPosition = 0.01f;
		wc.suspensionSpring = js;
		
		if (wc.rigidbody)
		{
			wc.rigidbody.inertiaTensor = new Vector3(0.01f,0.01f,0.01f);
		}
		
		// The ModelControl must sit on the root object, because both getReceivers and the throttle
		// reads in FixedUpdate go through mctx.
		mctx = transform.root.gameObject.GetComponent<ModelControl>();
		receivers = mctx.getReceivers();
		
	}

	
	public ModelControl mctx;
	
	void FixedUpdate ()
	{
		if (receivers != null) 
		{
			float steerAngle = 0.0f;
			if (gearType == 2) //tail gear
			{
				
				// Only channel values 1 and 3 are read, and they map to getControlData arguments 1
				// and 4. Any other channel value leaves steerAngle at 0.
				if (tailGearControlChannel == 1) steerAngle = receivers[0].getControlData(1.0f);
				if (tailGearControlChannel == 3) steerAngle = receivers[0].getControlData(4.0f);
				
				// With control data 0.5 and a turn ratio of 1, the steer angle is 0.5 × 1 × 45 =
				// 22.5 degrees of yaw.
				steerAngle = steerAngle * tailGearTurnRatio * 45.0f;
				
				// The parent is rotated rather than the gear itself, so the gear and its collider
				// child turn with it.
				gameObject.transform.parent.localEulerAngles = new Vector3(0, 0 + steerAngle, 0);
			}
			if (gearType == 3) //nose gear
			{
				
				if (noseGearControlChannel == 1) steerAngle = receivers[0].getControlData(1.0f);
				if (noseGearControlChannel == 3) steerAngle = receivers[0].getControlData(4.0f);
				
				steerAngle = steerAngle * noseGearTurnRatio * 45.0f;
				
				gameObject.transform.parent.localEulerAngles = new Vector3(0, 0 + steerAngle, 0);
			}
		} else {
			// Retried on every step until receivers are available, and steering begins on the step
			// after that.
			receivers = mctx.getReceivers();
		}
		
		float throt = mctx.curThrot;
		float maxThrot = 0.3f;
		if (throt > maxThrot) throt = maxThrot;
		// Throttle is clamped to 0.3. At throttle 0 the brake is the full 0.25, at 0.15 it is
		// 0.125, and at 0.3 or above it is 0.
		wc.brakeTorque = (maxThrot - throt) / maxThrot * brakeTorque;
		
		// A small motor torque is applied only above 0.3 throttle, which is the range where the
		// brake has already dropped to zero.
		if (mctx.curThrot > 0.3f) wc.motorTorque = 0.01f;
		else wc.motorTorque = 0.0f;
		
	}
}
