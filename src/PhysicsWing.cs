/*
 * Computes aerodynamic lift and drag for one mesh-shaped surface on every physics step and applies
 * both to the shared rigidbody mctx.body; it can also move a wheel part under a named attach point
 * and drive a WheelCollider for it. Init fills the tuning fields through pr, and Start uses those
 * fields to do the joint and wheel setup, measure the mesh and pick the airfoil data. FixedUpdate
 * does nothing until mctx is set, then runs updateForces and updateWheelForces, while Update only
 * moves and spins the visual wheel. In updateForces the mesh center's world velocity plus wind and
 * prop wash gives an angle of attack, which the af lookups turn into coefficients scaled by area
 * and speed squared.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PhysicsWing : PhysicsPart
{
	public string propObjectName = "propeller1"; //propeller1
										public float washCoef = 0; 
	/// <summary>
	/// Area taken from getMeshInfo as the X extent times the Z extent in mesh units, then scaled by
	/// wingSizeCoef in Start; it stays 0 if Start returns early or the part has no mesh, and then
	/// lift and drag are always zero.
	/// </summary>
	float wingSize = 0;
	Vector3 pt = new Vector3();
	float debug = 0;
	float propWashCoef = 0;
	private GameObject propObject = null;
	private Propeller1 prop = null;

	float[] customLiftIndex180Pos = {0f, 5f, 10f, 16f, 20f, 25f, 30f, 45f, 50f, 60f, 80f, 90f, 100f, 120f, 130f, 135f, 150f, 155f, 160f, 164f, 170f, 175f, 180f};
	float[] customLiftData180Pos = {0f, 0.49f, 0.8f, 0.7f, 0.75f, 0.85f, 1f, 1.1f, 1.05f, 0.9f, 0.35f, 0f, 0.35f, 0.9f, 1.05f, 1.1f, 1f, 0.85f, 0.75f, 0.7f, 0.8f, 0.49f, 0f};
	float[] customDragIndex180Pos = {0f, 10f, 11f, 20f, 25f, 30f, 50f, 60f, 70f, 80f, 90f, 100f, 110f, 120f, 130f, 150f, 155f, 160f, 169f, 170f, 180f};
	float[] customDragData180Pos = {0f, 0.02f, 0.11f, 0.3f, 0.4f, 0.6f, 1.3f, 1.5f, 1.7f, 1.8f, 1.81f, 1.8f, 1.7f, 1.5f, 1.3f, 0.6f, 0.4f, 0.3f, 0.11f, 0.02f, 0};
	float[] customLiftIndex180Neg = {0f, 5f, 10f, 16f, 20f, 25f, 30f, 45f, 50f, 60f, 80f, 90f, 100f, 120f, 130f, 135f, 150f, 155f, 160f, 164f, 170f, 175f, 180f};
	float[] customLiftData180Neg = {0f, 0.49f, 0.8f, 0.7f, 0.75f, 0.85f, 1f, 1.1f, 1.05f, 0.9f, 0.35f, 0f, 0.35f, 0.9f, 1.05f, 1.1f, 1f, 0.85f, 0.75f, 0.7f, 0.8f, 0.49f, 0f};
	float[] customDragIndex180Neg = {0f, 10f, 11f, 20f, 25f, 30f, 50f, 60f, 70f, 80f, 90f, 100f, 110f, 120f, 130f, 150f, 155f, 160f, 169f, 170f, 180f};
	float[] customDragData180Neg = {0f, 0.02f, 0.11f, 0.3f, 0.4f, 0.6f, 1.3f, 1.5f, 1.7f, 1.8f, 1.81f, 1.8f, 1.7f, 1.5f, 1.3f, 0.6f, 0.4f, 0.3f, 0.11f, 0.02f, 0};    

	/// <summary>
	/// Start at opposite extremes so the first vertex in getMeshInfo replaces them; afterwards they
	/// hold the low and high extents measured from centerMove, so lX and lZ are negative or zero.
	/// </summary>
	float lX = 9999f;
	float hX = -9999f;
	float lZ = 9999f;
	float hZ = -9999f;
	float lY = 9999f;
	float hY = -9999f;

	Vector3 centerMove = new Vector3();
	/// <summary>
	/// An x of 999 means no earlier sample exists, and updateForces then skips the velocity
	/// estimate for that step.
	/// </summary>
	Vector3 ptOld = new Vector3(999f, 0f, 0f);
	public float wingSizeCoef = 1;
	float liftPosZCoef = 0;
	float liftCoef = 1;
	float dragCoef = 1;
	float inducedDragCoef = 1;
	string airfoilDataName = "NACA-0009";
	float airfoilIndex = 0;
	public float groundEffectEnabled = 0;
	public float groundEffectExtraLiftCoef = 0.5f;
	public float groundEffectMaxHeight = 1f;
	float liftPosXCoef = 0.5f;
	float liftPosXLocked = 1;
	float liftPosZLocked = 1;
	float maxSpeed = 100f;
	public float sideBlocked = 0;
	string thrustWashName = string.Empty;
	string renderGroupName = string.Empty;
	string breakPartName = string.Empty;
	float advanced = 2;
	float controlSound = 0;
	float jointCreate = 1;
	float jointCreateAxis = 1;
	float jointAxisType = 0;
	float wheelRadiusCoef = 1f;
	float wheelSuspCoef = 1f;
	float wheelVisualRotationCoef = 1f;
	float wheelVisualSuspCoef = 1f;
	float wheelVisualPos = 0f;
	float wheelSuspParent = 0;
	float wheelSpring = 300f;
	float wheelDamping = 300f;
	float wheelBraking = 0.1f;
	float wheelSpringCompressCoef = 0.04f;
	float jointInitPos = 999f;
	/// <summary>
	/// Static so it can appear in the field initializers below, since C# field initializers cannot
	/// read instance fields.
	/// </summary>
	static float v999 = 999f;
	float jointAxis1MinPos = v999;
	float jointAxis1MaxPos = v999;
	float jointAxis1Acc = 1;
	float jointAxis1Velocity = 1;
	float jointAxis2Acc = 1;
	float jointAxis2Velocity = 1;
	float jointSpringConst = 10;
	float jointDampCoef = 1f;
	float jointBreakLinearForce = 1000000;
	float jointBreatRotationalForce = 1000000;
	float jointPartMass = 0.1f;
	float jointPartMaterial = 1;
	string jointAttachToName = "LArm";
	public float objectDamping = 0f;
	public float objectBSpeed = 1000;
	public float objectFSpeed = 1000;
	public float objectFriction = 2;
	public float objectFrictionOrt = 2;
	public float objectSpring = 100;
	public float objectBounce = 0;
	float jointColisionEnabled = 0;
	float jointPartRetractable = 0;
	float propWashDistanceCoef = 0.4f;
	float rotSpeedLimit = 10f;
	bool retracted = false;
	GameObject wheelObject = null; 
	float wcr = 0;
	GameObject wgo = null;
	WheelCollider wc = null;
	/// <summary>
	/// JointSpring is a struct, so edits to wcJS reach the collider only when it is assigned back
	/// to wc.suspensionSpring, as Start and updateWheelForces do.
	/// </summary>
	JointSpring wcJS = new JointSpring();
	Vector3 worldSpeedVect;
	Vector3 localSpeedVect;
	Vector3 localSpeedVectNorml;
	Vector3 localLiftVect = new Vector3(0f, 1f, 0f);
	Vector3 worldLiftVect;
	Vector3 localDragVect;
	Vector3 worldDragVect;
	Vector3 vect1;
	Vector3 localLiftPos;
	Vector3 worldLiftPos;
	float mySpeedMs;
	float lift;
	float drag;
	float alfaDeg;
	float alfa90;
	float s1;
	float attackAngle;
	Airfoil af = new Airfoil();
	/// <summary>
	/// Radians per degree; dividing an angle in radians by it gives degrees.
	/// </summary>
	private float oneDeg = (float)(Math.PI/180f);
	Vector3 windVect = new Vector3();
	/// <summary>
	/// Capacity of the ring buffer used by addVect and getVect.
	/// </summary>
	int vnum = 100;
	private int k = 0;
	Vector3 thrustVect = new Vector3();
	GroundSensor gs = null;
	bool attached = true;
	Vector3 worldSpeedVectRel = new Vector3();
	float wrot = 0;
	RaycastHit hit;
	PhysicsProp thrustWash = null;
	Vector3[] vects = null;
	int vind = 0;
	int vcnt = 0;

	void Start()
	{
		// Only when advanced is 2 with joint creation on. A missing body, fmodel, attach point or
		// part transform returns early, which also skips getMeshInfo and the airfoil choice below,
		// leaving wingSize at 0 and airfoilIndex at 0.
		if (advanced == 2 && jointCreate == 1 && jointCreateAxis > 0)
		{
			string attachName = jointAttachToName + "_rot";
			Transform bodyTr = transform.root.gameObject.transform.Find("body");
			if (bodyTr == null)
			{
				Debug.Log("body object not found");
				return;
			}
			Transform bodyAttach = findChild(bodyTr, attachName);
			if (bodyAttach == null)
				return;
			// The part is named after this object's grandparent and is searched for anywhere under
			// body, not only among its direct children.
			string partName = transform.parent.parent.name;
			Transform partTr = findChild(bodyTr, partName);
			if (partTr == null)
				return;
			if (partTr != null)
				partTr.parent = bodyAttach;
			Transform wheelTr = partTr.GetChild(0).GetChild(0);
			wheelObject = wheelTr.gameObject;
			// wcr is the largest world-space half-extent of the wheel collider's bounds and serves
			// as the wheel radius everywhere else.
			wcr = wheelTr.collider.bounds.extents.x;
			if (wcr < wheelTr.collider.bounds.extents.y)
				wcr = wheelTr.collider.bounds.extents.y;
			if (wcr < wheelTr.collider.bounds.extents.z)
				wcr = wheelTr.collider.bounds.extents.z;
			MeshCollider[] mcs = wheelObject.GetComponents<MeshCollider>();
			for (int i = 0; i < mcs.Length; i++)
			{
				Destroy(mcs[i]);
			}
			Transform fmodelTr = transform.root.gameObject.transform.Find("fmodel");
			if (fmodelTr == null)
				return;
			Transform fmodelAttach = findChild(fmodelTr, attachName);
			if (fmodelAttach == null)
				return;
			transform.parent.parent.parent = fmodelAttach;
			// The match is case-sensitive, so only part names containing "Wheel" or "wheel" get a
			// WheelCollider; other parts stop after being reparented.
			bool isWheel = false;
            if (partName.IndexOf("Wheel") >= 0)
				isWheel = true;
            if (partName.IndexOf("wheel") >= 0)
				isWheel = true;
			if (!isWheel)
				return;
			// The collider sits on a new child of this part, placed at the visual wheel with a
			// fixed local rotation of 90 degrees about Y.
			wgo = new GameObject();
			wgo.name = transform.name + "-col";
			wgo.transform.position = wheelTr.position;
			wgo.transform.rotation = wheelTr.rotation;
			wgo.transform.parent = transform;
			wgo.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
			wc = wgo.AddComponent<WheelCollider>();
			if (wc != null)
			{
				wc.radius = wheelRadiusCoef * wcr;
				wc.mass = 0.001f;
				wc.suspensionDistance = wheelSuspCoef * wcr;
				Vector3 p = wgo.transform.position;
				// Raising the center by radius minus wcr keeps the collider's lowest point level
				// with the visual wheel's bottom; for example, wcr 0.2 and wheelRadiusCoef 1.5
				// give radius 0.3 and a 0.1 lift.
				p.y += wc.radius - wcr;
				wgo.transform.position = p;
				wcJS = new JointSpring();
				wcJS.spring = jointSpringConst;
				wcJS.damper = jointDampCoef;
				wcJS.targetPosition = wheelSpringCompressCoef;
				wc.suspensionSpring = wcJS;
				if (wc.rigidbody != null)
				{
					wc.rigidbody.inertiaTensor = new Vector3(0.001f, 0.001f, 0.001f);
				}
				// The sensor is registered in mctx.gsHT under the collider object's name;
				// updateWheelForces does nothing while gs is null.
				gs = new GroundSensor();
				gs.init();
				mctx.gsHT.Add(wgo.name, gs);
			}
		}
		getMeshInfo();
		af = new Airfoil();
		// Indexes 0 to 2 select built-in data by name; any other name keeps index 3 and loads data
		// from the model directory, and updateForces switches its lookup on this index.
		airfoilIndex = 3;
		if (airfoilDataName == "NACA-0009")
			airfoilIndex = 0;
		if (airfoilDataName == "NACA-0012")
			airfoilIndex = 1;
		if (airfoilDataName == "NACA-0015")
			airfoilIndex = 2;
		if (airfoilIndex == 3)
		af.readAirfoils(mctx.appDataPath + mctx.modelDirName + "/", airfoilDataName);
		wingSize = wingSize * wingSizeCoef;
		propObject = GameObject.Find(propObjectName);
		if (propObject != null)
		{
			prop = propObject.GetComponent<Propeller1>();
		}
	}

	string getFullName(Transform tr)
	{
		string s = tr.name;
		Transform ttr = tr.parent;
		while (ttr != null)
		{
			s = s + "-" + ttr.name;
			ttr = ttr.parent;
		}
		return s;
	}

	void updateWheelPos()
	{
		if (wc == null)
			return;
		WheelCollider wheel = wc;
		if (this.wheelObject == null)
			return;
		Transform visualWheel = this.wheelObject.transform;
		GameObject obj;
		// A wheelSuspParent of 1 moves the great-grandparent of the wheel mesh instead of the mesh
		// itself.
		if (wheelSuspParent == 1)
			obj = visualWheel.transform.parent.parent.parent.gameObject;
		else
			obj = visualWheel.gameObject;
		Vector3 pos2 = wheel.transform.TransformPoint(wheel.center);
		WheelHit hit;
		bool grounded = false;
		float dist = 0;
		grounded = wheel.GetGroundHit(out hit);
		if (grounded) 
		{
			// When grounded the offset is the contact point's local y plus wcr, for example -0.25
			// + 0.2 = -0.05; in the air the wheel drops by the full suspension distance.
			dist = wheel.transform.InverseTransformPoint(hit.point).y + wcr;
		}
		else
		{
			dist = -wheel.suspensionDistance;
		}
		Vector3 pos3 = obj.transform.localPosition;
		// Only the local y changes: wheelVisualPos plus the scaled offset.
		pos3.y = wheelVisualPos + dist * wheelVisualSuspCoef;
		obj.transform.localPosition = pos3;
		float speed = wheel.radius * Mathf.PI * 2.0f * (wheel.rpm / 60.0f);
		if (speed < 0)
			speed = -speed;
		// rpm * 360 / 60 is degrees per second; for example, 60 rpm over 0.02 s adds 7.2 degrees,
		// and Repeat wraps the total into 0 to 360.
		wrot += (Time.deltaTime * wheel.rpm * wheelVisualRotationCoef * 360f / 60f);
		wrot = Mathf.Repeat(wrot, 360f);
		visualWheel.transform.localRotation = Quaternion.Euler(0, wheel.steerAngle, -wrot);
	}

	void updateWheelForces()
	{
		if (mctx.body == null)
			return;
		if (wc == null)
			return;
		if (gs == null)
			return;
		int groundHits = gs.test();
		Vector3 groundVelocity = mctx.body.velocity;
		float y = groundVelocity.y;
		groundVelocity.y = 0;
		float groundSpeed = groundVelocity.magnitude;
		float springAtRest = wheelSpring;
		float springRolling = wheelSpring;
		float damperAtRest = 4f;
		float damperRolling = wheelDamping;
		float targetAtRest = 0f;
		float targetRolling = wheelSpringCompressCoef;
		float brakeAtRest = 0.05f;
		float brakeRolling = wheelBraking;
		float rollingSpeed = 1f;
		// Below 1 m/s of horizontal speed the spring, damper, target and brake blend linearly from
		// their at-rest values to their rolling values; for example, at 0.5 m/s with wheelDamping
		// 300 the damper is 4 + 296 * 0.5 = 152.
		if (groundSpeed < rollingSpeed)
		{
			wcJS.spring = getVal(groundSpeed, 0, rollingSpeed, springAtRest, springRolling);
			wcJS.damper = getVal(groundSpeed, 0, rollingSpeed, damperAtRest, damperRolling);
			wcJS.targetPosition = getVal(groundSpeed, 0, rollingSpeed, targetAtRest, targetRolling);
			wc.brakeTorque = getVal(groundSpeed, 0, rollingSpeed, brakeAtRest, brakeRolling);
		}
		else
		{
			wcJS.spring = springRolling;
			wcJS.damper = damperRolling;
			wcJS.targetPosition = targetRolling;
			wc.brakeTorque = brakeRolling;
		}
		// Throttle is capped at 0.3 and brake torque is scaled by (0.3 - throttle) / 0.3, so zero
		// throttle keeps the full brake, 0.15 halves it and 0.3 or more removes it.
		float throttle = mctx.curThrot;
		float throttLimit = 0.3f;
		if (throttle > throttLimit)
			throttle = throttLimit;
		wc.brakeTorque = (throttLimit - throttle)/throttLimit * wc.brakeTorque;
		// Above 0.1 throttle a small fixed negative motor torque is applied instead of none.
		if (throttle > 0.1f)
			wc.motorTorque = -0.025f;
		else
			wc.motorTorque = 0;
		wc.suspensionSpring = wcJS;
	}

	float getVal(float f, float x1, float x2, float fx1, float fx2)
	{
		if (f > x2)
			f = x2;
		if (f < x1)
			f = x1;
		f = (f - x1)/(x2 - x1);
		return fx1 + (fx2 - fx1) * f;
	}

	public virtual void Init()
	{
		mctx = (ModelControl) transform.root.gameObject.GetComponent(typeof(ModelControl));
		debug = pr.getParamNum(debug, "debug");
		advanced = pr.getParamNum(advanced, "advanced");
		jointCreate = pr.getParamNum(jointCreate, "jointCreate");
		jointCreateAxis = pr.getParamNum(jointCreateAxis, "jointCreateAxis"); 
		jointAxisType = pr.getParamNum(jointAxisType, "jointAxisType"); 
		jointAttachToName = pr.getParamVal(jointAttachToName, "jointAttachToName");
		jointSpringConst = pr.getParamNum(jointSpringConst, "jointSpringConst");
		jointDampCoef = pr.getParamNum(jointDampCoef, "jointDampCoef");
		liftCoef = 1f * pr.getParamNum(liftCoef, "liftCoef");
		dragCoef = 1f * pr.getParamNum(dragCoef, "dragCoef");
		inducedDragCoef = 1f * pr.getParamNum(inducedDragCoef, "inducedDragCoef");
		propWashCoef = pr.getParamNum(propWashCoef, "propWashCoef");
		propWashDistanceCoef = pr.getParamNum(propWashDistanceCoef, "propWashDistanceCoef");
		thrustWashName = pr.getParamVal(thrustWashName, "thrustWashName");
		airfoilDataName = pr.getParamVal(airfoilDataName, "airfoilDataName");
		renderGroupName = pr.getParamVal(renderGroupName, "renderGroupName");
		breakPartName = pr.getParamVal(breakPartName, "breakPartName");
		groundEffectEnabled = pr.getParamNum(groundEffectEnabled, "groundEffectEnabled");
		groundEffectExtraLiftCoef = pr.getParamNum(groundEffectExtraLiftCoef, "groundEffectExtraLiftCoef");
		groundEffectMaxHeight = pr.getParamNum(groundEffectMaxHeight, "groundEffectMaxHeight");
		liftPosXCoef = pr.getParamNum(liftPosXCoef, "liftPosXCoef");
		liftPosZCoef = pr.getParamNum(liftPosZCoef, "liftPosZCoef");
		liftPosXLocked = pr.getParamNum(liftPosXLocked, "liftPosXLocked");
		liftPosZLocked = pr.getParamNum(liftPosZLocked, "liftPosZLocked");
		sideBlocked = pr.getParamNum(sideBlocked, "sideBlocked");
		wheelSpring = pr.getParamNum(wheelSpring, "wheelSpring");
		wheelSpringCompressCoef = pr.getParamNum(wheelSpringCompressCoef, "wheelSpringCompressCoef");
		wheelDamping = pr.getParamNum(wheelDamping, "wheelDamping");
		wheelBraking = pr.getParamNum(wheelBraking, "wheelBraking");
		wheelVisualPos = pr.getParamNum(wheelVisualPos, "wheelVisualPos");
		wheelRadiusCoef = pr.getParamNum(wheelRadiusCoef, "wheelRadiusCoef");
		wheelSuspCoef = pr.getParamNum(wheelSuspCoef, "wheelSuspCoef");
		wheelVisualRotationCoef = pr.getParamNum(wheelVisualRotationCoef, "wheelVisualRotationCoef");
		wheelVisualSuspCoef = pr.getParamNum(wheelVisualSuspCoef, "wheelVisualSuspCoef");
		wheelSuspParent = pr.getParamNum(wheelSuspParent, "wheelSuspParent");
		// A dragsphere keeps only the induced term, which is set from the loaded dragCoef before
		// dragCoef is zeroed, so drag becomes area * v^2 * 25 * dragCoef * 0.8 *
		// mctx.inducedDragCoef * 0.04.
		if (type == "dragsphere")
		{
			inducedDragCoef = 25f * dragCoef;
			propWashCoef = 0;
			liftCoef = 0;
			dragCoef = 0;
		}
	}

	public void findPropWashProps(PhysicsProp[] props)
	{
		for (int i = 0; i < props.Length; i++)
		{
			if (props[i].name == thrustWashName)
			{
				thrustWash = props[i];
			}
		}
	}

	private Transform findChild(Transform t, string s)
	{
		if (t == null)
			return null;
		Transform tr = t.Find(s);
		if (tr != null)
			return tr;
		int childCount = t.childCount;
		for (int i = 0; i < childCount; i++)
		{
			tr = findChild(t.GetChild(i), s);
			if (tr != null)
				return tr;
		}
		return null;
	}

	void Update()
	{
		updateWheelPos();
	}

	int i = 0;
	public void FixedUpdate()
	{
		if (mctx == null)
			return;
		i++;
		propObject = GameObject.Find(propObjectName);
		if (propObject != null)
		{
			prop = propObject.GetComponent<Propeller1>();
		}
		updateForces();
		updateWheelForces();
	}

	void addVect(Vector3 v)
	{
		if (vects == null)
			vects = new Vector3[vnum];
		vects[vind] = v;
		vind++;
		vcnt++;
		if (vind > (vnum - 1))
			vind = 0;
	}

	Vector3 getVect(int j)
	{
		if (j < 1)
			j = 1;
		if (j > vnum)
			j = vnum;
		int i = 0;
		if (j > vcnt)
		{
			j = 1;
		}
		i = vind - j;
		if (i >= 0)
			return vects[i];
		return vects[vnum + i];
	}
	
	bool isAttached()
	{
		return attached;
	}

	void updateForces()
	{
		// The mesh center is moved into world space; it is both the sample point for velocity and
		// the point passed to the wind and ground queries.
		pt = centerMove;
		pt = base.transform.TransformPoint(pt);
		float groundEffectCoef = 0;
		// The extra lift falls linearly from groundEffectExtraLiftCoef at height 0 to nothing at
		// groundEffectMaxHeight; for example, max 1, extra 0.5 and distance 0.25 give 0.375, so
		// lift is later multiplied by 1.375.
		if (groundEffectEnabled == 1)
		{
			float dist = 0;
			dist = mctx.getGroundDistance(pt);
			float d1 = dist;
			if (d1 > groundEffectMaxHeight)
				d1 = groundEffectMaxHeight;
			if (d1 < 0)
				d1 = 0;
			d1 = 1f - d1 / groundEffectMaxHeight;
			groundEffectCoef = groundEffectExtraLiftCoef * d1;
		}
		// With no wind object, windVect keeps its previous value.
		if (mctx.getWind() != null)
			windVect = mctx.getWind().getWindVect(pt);
		if ((thrustWash != null) && isAttached())
		{
			// worldSpeedVect here is still last step's value, since it is recomputed below. Wash
			// fades as this point's speed relative to the body grows: with a distance coef of 0.4
			// the range is 10 * 0.4 = 4, so 1 m/s leaves 75%.
			float washFactor = 0.4f * propWashCoef;
			if (propWashDistanceCoef != 0)
			{
				Vector3 relVect = worldSpeedVect - mctx.body.velocity;
				// The clamp is written back into the field, so it persists for later steps.
				if (propWashDistanceCoef < 0.0001)
					propWashDistanceCoef = 0.0001f;
				if (propWashDistanceCoef > 20f)
					propWashDistanceCoef = 20f;
				float washSpeedRange = rotSpeedLimit * propWashDistanceCoef;
				float relSpeed = relVect.magnitude;
				if (relSpeed > washSpeedRange)
					relSpeed = washSpeedRange;
				washFactor =  washFactor * (1f - relSpeed/washSpeedRange);
			}
			windVect = windVect + thrustWash.getWorldPropWashVect() * washFactor;
		}
		float deltaTime = Time.deltaTime;
		// Floored at 0.01 s so the velocity divisor is never zero.
		if (deltaTime <0.01f)
			deltaTime = 0.01f;
		if (ptOld.x != 999)
		{
			worldSpeedVect = (pt - ptOld)/deltaTime;
			worldSpeedVectRel = worldSpeedVect + windVect;
		}
		else
			ptOld = pt;
		ptOld = pt;
		localSpeedVect = transform.InverseTransformDirection(worldSpeedVectRel);
		localSpeedVectNorml = localSpeedVect;
		localSpeedVectNorml.Normalize();
		// Angle from the local y of the normalized flow, in degrees within -90..90; a zero speed
		// normalizes to a zero vector and gives 0.
		alfaDeg = -(float) Math.Asin(localSpeedVectNorml.y)/oneDeg;
		// The larger of the x and z components decides the flow direction; when it is negative the
		// angle is mirrored away from 0, so 30 becomes 150 and -30 becomes -150.
		float flowAxis = localSpeedVect.z;
		if (Math.Abs(localSpeedVect.x) > Math.Abs(localSpeedVect.z))
			flowAxis = localSpeedVect.x;
		if (Math.Sign(flowAxis) < 0)
		{
			if (alfaDeg > 0)
				alfaDeg = 90 + (90 - alfaDeg);
			else
				alfaDeg = -(180f + (alfaDeg));
		}
		// alfa90 folds the angle back into -90..90 (150 becomes -30), while attackAngle is
		// measured from the opposite end (30 becomes 150, -30 becomes -150).
		alfa90 = alfaDeg;
		if (alfaDeg > 90)
			alfa90 = -180f + alfaDeg;
		else if (alfaDeg < -90)
			alfa90 = 180f + alfaDeg;
		if (alfaDeg > 0)
			attackAngle = 180f - alfaDeg;
		else
			attackAngle = -180f - alfaDeg;

		if (debug == 2)
			Debug.Log("attackAngle=" + attackAngle + " alfa90=" + alfa90 + "     " + i);
		// Falls from 1 at 0 degrees to 0 at 90 degrees and shrinks the lift-point offset as the
		// flow turns edge-on, unless that axis is locked.
		float alfaCoefX = 1f - Math.Abs(alfa90)/90f;
		float alfaCoefZ = alfaCoefX;
		if (liftPosXLocked == 1)
			alfaCoefX = 1;
		if (liftPosZLocked == 1)
			alfaCoefZ = 1;
		localLiftPos = new Vector3(localSpeedVectNorml.x, 0, localSpeedVectNorml.z);
		localLiftPos.Normalize();
		Vector3 flowDirXZ = localLiftPos;
		// Offset against the horizontal flow direction; for example, flow along +z with lZ -0.5,
		// liftPosZCoef 0.25 and the Z axis locked gives z = 0.125 + centerMove.z. liftPosZCoef
		// defaults to 0, so the default has no z offset.
		localLiftPos.x = -localLiftPos.x * lX * alfaCoefX * liftPosXCoef + centerMove.x;
		localLiftPos.y = 0;
		localLiftPos.z = -localLiftPos.z * lZ * alfaCoefZ * liftPosZCoef + centerMove.z;
		if (debug == 2)
			Debug.Log("centerMove.x=" + centerMove.x + " centerMove.z=" + centerMove.z + " lX=" + lX + " lZ=" + lZ + " alfaCoefX=" + alfaCoefX);

		float cLift = 0;
		float cDrag = 0;
		// Built-in data is looked up with |alfa90| and the lift takes the sign of alfaDeg; data
		// loaded from a file is looked up with the signed attackAngle directly.
		if (airfoilIndex < 3)
		{
			cLift = af.getLiftCoefV3(Math.Abs(alfa90), (int) airfoilIndex) * Math.Sign(alfaDeg);
			cDrag = af.getDragCoefV3(Math.Abs(alfa90), (int) airfoilIndex);
			if (debug == 2)
				Debug.Log("111 cLift=" + cLift + " cDrag=" + cDrag + " attackAngle=" + attackAngle + " airfoilIndex=" + airfoilIndex);
		}
		else
		{
			cLift = af.getLiftCoefV4(attackAngle, (int) airfoilIndex);
			cDrag = af.getDragCoefV4(attackAngle, (int) airfoilIndex);
			if (debug == 2)
				Debug.Log("111 cLift=" + cLift + " cDrag=" + cDrag + " attackAngle=" + attackAngle + " airfoilIndex=" + airfoilIndex);
		}
		mySpeedMs = localSpeedVect.magnitude;
		// These locals hide the fields of the same names and fold in the fixed 0.8 and the
		// model-wide coefficients from mctx.
		float liftCoef = this.liftCoef * 0.8f * mctx.liftCoef;
		float dragCoef = this.dragCoef * 0.8f * mctx.dragCoef;
		float indragCoef = this.inducedDragCoef * 0.8f * mctx.inducedDragCoef;
		// For example, area 2, speed 10, an effective liftCoef of 0.8 and cLift 0.5 give 2 * 100 *
		// 0.8 * 0.5 = 80. Drag adds an induced part of indragCoef * 0.04 that does not depend on
		// the angle.
		lift = wingSize * mySpeedMs * mySpeedMs * liftCoef * cLift;
		drag = wingSize * mySpeedMs * mySpeedMs * (dragCoef * cDrag + indragCoef * 0.04f);
		if (debug == 2)
			Debug.Log("ws=" + wingSize + " ms=" + mySpeedMs + " lc=" + liftCoef + " cLift=" + cLift + " attackAngle=" + attackAngle);
		if (debug == 2)
			Debug.Log("dragCoef=" + dragCoef + " cDrag=" + cDrag + " indDragCoef=" + indragCoef);
		if (groundEffectEnabled == 1)
		{
			lift = lift + lift * groundEffectCoef;
		}
		// Mode 1 damps flow toward local +z, mode 2 damps flow toward -z and any other positive
		// value damps both; for example, a flow z of 0.6 scales lift and drag by 0.4.
		if (sideBlocked > 0)
		{
			if (sideBlocked == 1)
			{
				if (flowDirXZ.z > 0)
				{
					lift = lift * (1f - flowDirXZ.z);
					drag = drag * (1f - flowDirXZ.z);
				}
			}
			else if (sideBlocked == 2)
			{
				if (flowDirXZ.z < 0)
				{
					lift = lift * (1f + flowDirXZ.z);
					drag = drag * (1f + flowDirXZ.z);
				}
			}
			else
			{
				lift = lift * (1f - Math.Abs(flowDirXZ.z));
				drag = drag * (1f - Math.Abs(flowDirXZ.z));
			}
		}
		// The lift direction is perpendicular to the flow, lies in the plane of the flow and local
		// up, and points toward positive local y; near 0 or 90 degrees the previous direction is
		// kept, starting from local up.
		if ((Math.Abs(alfa90) < 89.99f) && (Math.Abs(alfa90) > 0.01f))
		{
			vect1 = Vector3.Cross(localSpeedVectNorml, Vector3.up);
			localLiftVect = Vector3.Cross(localSpeedVectNorml, vect1);
			if (localLiftVect.y < 0)
				localLiftVect = -localLiftVect;
		}
		// Drag opposes the local velocity; at zero speed the normalized vector is zero.
		localDragVect = - localSpeedVect;
		localLiftVect.Normalize();
		localDragVect.Normalize();
		localLiftVect = localLiftVect * lift;
		localDragVect = localDragVect * drag;
		worldLiftPos = this.transform.TransformPoint(localLiftPos);
		worldLiftVect = this.transform.TransformDirection(localLiftVect);
		worldDragVect = this.transform.TransformDirection(localDragVect);

		// Both forces act at the same world point on the shared body.
		mctx.body.AddForceAtPosition(worldLiftVect, worldLiftPos);
		mctx.body.AddForceAtPosition(worldDragVect, worldLiftPos);
		if (debug == 1)
		{
			Debug.Log("speed=" + localSpeedVect.magnitude + " attackAngle=" + attackAngle + "angle=" + alfa90 + " lift=" + worldLiftVect.magnitude + " drag=" + worldDragVect.magnitude);
		}
		// Scaled only for the debug lines; the forces were already applied.
		worldLiftVect = worldLiftVect * 0.1f;
		worldDragVect = worldDragVect * 0.1f;
		if (debug == 1)
			Debug.DrawLine(worldLiftPos, worldLiftPos + worldLiftVect, Color.white);
		if (debug == 1)
			Debug.DrawLine(worldLiftPos, worldLiftPos + worldDragVect, Color.yellow);
	}

	private void getMeshInfo()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null)
			return;
		Mesh m = mf.sharedMesh;
		if (m == null)
			return;
		Vector3[] vs = m.vertices;
		int vn = m.vertexCount;
		for (int i = 0; i < vn; i++)
		{
			if (vs[i].x < lX)
				lX = vs[i].x;
			if (vs[i].x > hX)
				hX = vs[i].x;
			if (vs[i].y < lY)
				lY = vs[i].y;
			if (vs[i].y > hY)
				hY = vs[i].y;
			if (vs[i].z < lZ)
				lZ = vs[i].z;
			if (vs[i].z > hZ)
				hZ = vs[i].z;
		}
		lY = hY;
		lY = 0;
		hY = 0;
		centerMove.x = (lX + hX)/2f;
		centerMove.y = (lY + hY)/2f;
		centerMove.z = (lZ + hZ)/2f;
		lX = lX - centerMove.x;
		hX = hX - centerMove.x;
		lY = lY - centerMove.y;
		hY = hY - centerMove.y;
		lZ = lZ - centerMove.z;
		hZ = hZ - centerMove.z;
		wingSize = (hX - lX) * (hZ - lZ);
	}
}
