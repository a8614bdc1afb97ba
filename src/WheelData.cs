using System;

using UnityEngine;


/// <summary>
/// WheelData
/// </summary>
public class WheelData {

    // Game object pointing to this wheel
    private GameItem	myGA = null;

    // Physical parameters used by Unity
    private WheelCollider col = null;
    private GameObject wheel = null;

    // Suspension arm and which side of the vehicle it is on
    private GameObject arm = null;
    private bool leftSide = false;

    // Optional spring object with its joint
    private GameObject springGO = null;
    private ConfigurableJoint springJT = null;

    // Name of this wheel game object
    private String name = "name";
    // Name of paramater "child" collection prefic
    private String pname = "pname";

    // Working variables
    private RaycastHit		hit;
    private float			wrot = 0f;

    // Holds data for the condiguration parameters
    WheelFrictionCurve 		forwardFriction = new WheelFrictionCurve();
    WheelFrictionCurve 		sidewaysFriction = new WheelFrictionCurve();
    JointSpring 			suspensionSpring = new JointSpring();

    // Suspension and rendering parameters
    private float suspensionDistance = 0.01f;
    private float wheelTravelCoef = 1f;
    private float wheelRotationCoef = 1f;
    private float armLength = 0.15f;
    private float adjArmTravel = -0.05f;
    private float adjArmRot = -10f;
    private float scaleArmRot = 1f;
    private float adjArmVert = -0.05f;

    // Current gear ( 1 forward, -1 reverse )
    private float gear = 1f;


    /// <summary>
    /// WheelData
    /// </summary>
    /// <param name="nm">Name of game object holding wheel</param>
    /// <param name="pn">Prefix string for wheel config variables</param>
    /// <param name="ga">gane object pointing to this wheel</param>
    public WheelData( String nm, String pn, GameItem ga ) {
		name 	= nm;
		pname 	= pn;
    	myGA 	= ga;
    }
    
    public GameObject getWheel() {
    	return wheel;
    }

    public WheelCollider getCol() {
    	return col;
    }


    public float init() {
    	if ( name.StartsWith("L") ) {
    		leftSide = true;
    	}
    	else {
    		leftSide = false;
    	}

    	// Step 1. Get the config file and create the wheel 

    	// Create wheel collider
    	GameObject colObject = GameObject.Find( name + "Col" );
    	if (colObject == null) {
    		return -1;
    	}
    	col = colObject.GetComponent<WheelCollider>();

    	if (col == null) {
    		return -1;
    	}

    	// Create wheel mover
    	wheel = GameObject.Find(name);
    	
    	if (wheel == null) {
    		return -2;
    	}

    	// Suspension arm
    	arm = GameObject.Find( name + "Arm" );

    	if (arm == null) {
    		return -3;
    	}

    	// Optional spring
    	springGO = GameObject.Find( name + "Spring" );

    	if (springGO != null) {
    		springJT = springGO.GetComponent<ConfigurableJoint>();
    	}

    	// Step 2 - Read the config parameters
    	forwardFriction = new WheelFrictionCurve();
    	sidewaysFriction = new WheelFrictionCurve();
    	suspensionSpring = new JointSpring();

        float wcmass = 0.01f;
    	float fl;

        suspensionSpring.damper = 0f;
        suspensionSpring.spring = 60f;
        suspensionSpring.targetPosition = 0f;
        fl = myGA.getParamNum( pname + ".wc.mass", 0 );
        
        if ( fl > GameItem.P_ERR ) {
            wcmass = fl;
        }
        
        fl = myGA.getParamNum( pname + ".wc.damper", 0 );

        if (fl > GameItem.P_ERR ) {
            suspensionSpring.damper = fl;
        }

    	fl = myGA.getParamNum( pname + ".wc.spring", 0 );
		
    	if ( fl > GameItem.P_ERR ) {
    		suspensionSpring.spring = fl;
    	}

    	fl = myGA.getParamNum( pname + ".wc.targetPosition", 0 );
		
    	if ( fl > GameItem.P_ERR ) {
    	    suspensionSpring.targetPosition = fl;
    	}

    	fl = myGA.getParamNum( pname + ".wc.suspensionDistance", 0 );

    	if ( fl > GameItem.P_ERR ) {
    	    suspensionDistance = fl;
    	}

    forwardFriction.extremumSlip = 1f;
    forwardFriction.extremumValue = 20000f;
    forwardFriction.asymptoteSlip = 2f;
    forwardFriction.asymptoteValue = 10000f;
    forwardFriction.stiffness = 1f;

    sidewaysFriction.extremumSlip = 1f;
    sidewaysFriction.extremumValue = 20000f;
    sidewaysFriction.asymptoteSlip = 2f;
    sidewaysFriction.asymptoteValue = 10000f;
    sidewaysFriction.stiffness = 1f;

        Context.debugFlag = true;

    	fl = myGA.getParamNum( pname + ".wc.ffc", 0 );
    	if ( fl > GameItem.P_ERR ) {
    		forwardFriction.extremumSlip = fl; 
    	}
    	fl = myGA.getParamNum( pname + ".wc.ffc", 1 );
    	if ( fl > GameItem.P_ERR ) {
    		forwardFriction.extremumValue = fl; 
    	}
    	fl = myGA.getParamNum( pname + ".wc.ffc", 2 );
    	if ( fl > GameItem.P_ERR ) {
    		forwardFriction.asymptoteSlip = fl; 
    	}
    	fl = myGA.getParamNum( pname + ".wc.ffc", 3 );
    	if ( fl > GameItem.P_ERR ) {
    		forwardFriction.asymptoteValue = fl; 
    	}
    	fl = myGA.getParamNum( pname + ".wc.ffc", 4 );
    	if ( fl > GameItem.P_ERR ) {
    		forwardFriction.stiffness = fl; 
    	}
    	if (Context.debugFlag) {
    		Debug.Log("getFC " + pname + " "
    		+ forwardFriction.extremumSlip  + " "
    		+ forwardFriction.extremumValue + " " 
    		+ forwardFriction.asymptoteSlip + " "
    		+ forwardFriction.asymptoteValue + " "
    		+ forwardFriction.stiffness);
    	}

    	fl = myGA.getParamNum( pname + ".wc.sfc", 0 );
    	if ( fl > GameItem.P_ERR ) {
    		sidewaysFriction.extremumSlip = fl; 
    	}
    	fl = myGA.getParamNum( pname + ".wc.sfc", 1 );
    	if ( fl > GameItem.P_ERR ) {
    		sidewaysFriction.extremumValue = fl; 
    	}
    	fl = myGA.getParamNum( pname + ".wc.sfc", 2 );
    	if ( fl > GameItem.P_ERR ) {
    		sidewaysFriction.asymptoteSlip = fl; 
    	}
    	fl = myGA.getParamNum( pname + ".wc.sfc", 3 );
    	if ( fl > GameItem.P_ERR ) {
    		sidewaysFriction.asymptoteValue = fl; 
    	}
    	fl = myGA.getParamNum( pname + ".wc.sfc", 4 );
    	if ( fl > GameItem.P_ERR ) {
    		sidewaysFriction.stiffness = fl; 
    	}
    	if (Context.debugFlag) {
    		Debug.Log("getFC " + pname + " "
    		+ sidewaysFriction.extremumSlip  + " "
    		+ sidewaysFriction.extremumValue + " " 
    		+ sidewaysFriction.asymptoteSlip + " "
    		+ sidewaysFriction.asymptoteValue + " "
    		+ sidewaysFriction.stiffness);
    	}

        Context.debugFlag = false;

    	// Step 3. Variable configuration
    	//
    	// For each variable configurtation parameter
    	col.mass = wcmass;

		col.sidewaysFriction = sidewaysFriction;
		col.forwardFriction = forwardFriction;

		col.suspensionSpring = suspensionSpring;
		col.suspensionDistance = suspensionDistance;

    	if ( wheel != null ) {
    		fl = myGA.getParamNum( "wheelTravelCoef", 4 );
    		if ( fl > GameItem.P_ERR ) {
    			wheelTravelCoef = fl;
    		}
    		fl = myGA.getParamNum( "wheelRotationCoef", 4 );
    		if ( fl > GameItem.P_ERR ) {
    			wheelRotationCoef = fl;
    		}
    	}

    	if ( arm != null ) {
    		fl = myGA.getParamNum( "armLength", 4 );
    		if ( fl > GameItem.P_ERR ) {
    			armLength = fl;
    		}
    		fl = myGA.getParamNum( "adjArmTravel", 4 );
    		if ( fl > GameItem.P_ERR ) {
    			adjArmTravel = fl;
    		}
    		fl = myGA.getParamNum( "adjArmRot", 4 );
    		if ( fl > GameItem.P_ERR ) {
    			adjArmRot = fl;
    		}
    		fl = myGA.getParamNum( "scaleArmRot", 4 );
    		if ( fl > GameItem.P_ERR ) {
    			scaleArmRot = fl;
    		}
    		fl = myGA.getParamNum( "adjArmVert", 4 );
    		if ( fl > GameItem.P_ERR ) {
    			adjArmVert = fl;
    		}
    	}

    	// Spring joint: only vertical travel allowed
    	if ( springGO != null && springJT != null ) {
    		fl = myGA.getParamNum( pname + ".spring.mass", 0 );
    		if ( fl == GameItem.P_ERR ) {
    			fl = 0.012f;
    		}
    		springGO.rigidbody.mass = fl;

    		springJT.xMotion = ConfigurableJointMotion.Locked;
    		springJT.yMotion = ConfigurableJointMotion.Limited;
    		springJT.zMotion = ConfigurableJointMotion.Locked;
    		springJT.angularXMotion = ConfigurableJointMotion.Locked;
    		springJT.angularYMotion = ConfigurableJointMotion.Locked;
    		springJT.angularZMotion = ConfigurableJointMotion.Locked;

    		fl = myGA.getParamNum( pname + ".spring.linearLimit.limit", 0 );
    		if ( fl == GameItem.P_ERR ) {
    			fl = 0.1f;
    		}
    		SoftJointLimit lim = new SoftJointLimit();
    		lim.limit = fl;
    		springJT.linearLimit = lim;

    		JointDrive drive = new JointDrive();
    		drive.mode = JointDriveMode.Position;

    		fl = myGA.getParamNum( pname + ".spring.yDrive.positionSpring", 0 );
    		if ( fl == GameItem.P_ERR ) {
    			fl = 10f;
    		}
    		drive.positionSpring = fl;

    		fl = myGA.getParamNum( pname + ".spring.yDrive.positionDamper", 0 );
    		if ( fl == GameItem.P_ERR ) {
    			fl = 1f;
    		}
    		drive.positionDamper = fl;

    		fl = myGA.getParamNum( pname + ".spring.yDrive.maximumForce", 0 );
    		if ( fl == GameItem.P_ERR ) {
    			fl = 1000f;
    		}
    		drive.maximumForce = fl;

    		springJT.yDrive = drive;
    	}
    			
    	return 0;
    }


    public void setSteerAngle( float f ) {
    	if ( col != null ) {
    		col.steerAngle = f;
    	}
    }


    public void setMotorTorque( float f ) {
    	if ( col != null ) {
    		col.motorTorque = f;
    	}
    }





    /// <summary>
    /// UpdateWheel
    /// </summary>
    public void UpdateWheel() {

    	if (wheel == null) {
    		return;
    	}
    	if ( col == null ) {
    		return;
    	}
    	Vector3 pos = col.transform.TransformPoint(col.center);
    	Vector3 wpos;

    	if ( Physics.Raycast(pos, -col.transform.up, out hit, col.suspensionDistance + col.radius)) {
    		wpos = hit.point + (col.transform.up * col.radius);
    	}
    	else {
    		wpos = pos - (col.transform.up * col.suspensionDistance);
    	}

    	// Vertical travel of the wheel
    	float travel = wpos.y - pos.y;
    	Vector3 lpos = wheel.transform.localPosition;
    	lpos.y = travel * wheelTravelCoef;
    	wheel.transform.localPosition = lpos;

    	wrot = Mathf.Repeat(wrot + Time.deltaTime * col.rpm * wheelRotationCoef*360/60, 360.0f);

    	wheel.transform.localRotation = Quaternion.Euler( 0, col.steerAngle, wrot);

    	// Rotate the suspension arm to follow the wheel
    	if ( arm != null ) {
    		double armRot = -System.Math.Atan( (travel - adjArmTravel) / col.suspensionDistance / armLength );
    		armRot /= System.Math.PI / 180.0;

    		if ( leftSide ) {
    			armRot = -armRot * scaleArmRot * 0.3f - adjArmRot;
    		}
    		else {
    			armRot = armRot * scaleArmRot * 0.3f + adjArmRot;
    		}
    		arm.transform.localRotation = Quaternion.Euler( (float)armRot, 0, 0 );

    		Vector3 apos = arm.transform.localPosition;
    		apos.y = adjArmVert;
    		arm.transform.localPosition = apos;
    	}
    }


    /// <summary>
    /// UpdateWheelOld
    /// </summary>
    public void UpdateWheelOld() {

    	if (wheel == null) {
    		return;
    	}
    	if ( col == null ) {
    		return;
    	}
    	Vector3 pos = col.transform.TransformPoint(col.center);

    	if ( Physics.Raycast(pos, -col.transform.up, out hit, col.suspensionDistance + col.radius)) {
    		wheel.transform.position = hit.point + (col.transform.up * col.radius);
    	}
    	else {
    		wheel.transform.position = pos - (col.transform.up * col.suspensionDistance);
    	}
    	float rf = 1f; 

    	wrot = Mathf.Repeat(wrot + Time.deltaTime * col.rpm * rf*360/60, 360.0f);

    	wheel.transform.localRotation = Quaternion.Euler( 0, col.steerAngle, wrot);
    }


    /// <summary>
    /// Set target speed ( meters per second ) and
    /// given control deltaSpeed, maximum torque, and
    /// groundSpeed ( groundSpeed can be really messed up by
    /// a tire that has locked.
    /// </summary>
    public void setTargetSpeed( float spd, float deltaSpd, float maxTork, float groundSpeed ) {
    	if ( col == null ) {
    		return;
    	}
    	float curSpd = col.radius *(float)System.Math.PI * 2.0f * (col.rpm / 60.0f);
    	
    	if ( curSpd < ( spd - deltaSpd ) ) { curSpd = spd - deltaSpd; }	
    	if ( curSpd > ( spd + deltaSpd ) ) { curSpd = spd + deltaSpd; }	
    	
    	float tork = maxTork * (spd - curSpd )/deltaSpd;

    	if ( col != null ) {
    		col.motorTorque = tork;
    	}
    }


    /// <summary>
    /// capTork returns a new torque that will ramp down to 0 as
    /// the wheel rpm goes up to maxSpeed.
    /// </summary>
    public float capTork( float tork, float maxSpeed ) {
    	float curSpd = col.radius *(float)System.Math.PI * 2.0f * (col.rpm / 60.0f);
    	
    	// Get speed in positive direction
    	if ( curSpd < 0 ) {
    		curSpd = -curSpd;
    	}
    	if ( curSpd > maxSpeed ) { 
    		curSpd = maxSpeed;		
    	}	
    	
    	float ncoef = ( maxSpeed - curSpd ) / maxSpeed;
    	
    	tork = ncoef * tork;  
    	return tork;
    }

    
    
    
    /// <summary>
    /// setGear
    /// </summary>
    public void setGear( float g ) {
    	
    }



	/// <summary>
	/// Accerlerate with torque
	/// </summary>
	public void gas( float	tork ) {
		if (col != null) {

    		if ( gear == 1f ) {
    			col.motorTorque = tork;
    		}
    		if ( gear == -1f ) {
    			col.motorTorque = -tork;
    		}
		}
	}



	/// <summary>
	/// brake
	/// </summary>
	public void brake( float	tork ) {
		if (col != null) {
    		if ( col.rpm > 0 ) {
    			col.motorTorque = -tork;
    		}
    		if ( col.rpm < 0 ) {
    			col.motorTorque = tork;
    		}
		}
	}


	/// <summary>
	/// brake with torque capping.  If the the tire is rotating in the wrong
	/// direction apply torque to slow the tire.  If tire is at desired rotation
	/// torque is scaled down to zero.
	/// </summary>
	public void brakeSlow( float	tork, float capSpeed ) {
		tork = this.capTork(tork, capSpeed);
		     
		if (col != null) {
    		if ( col.rpm > 0 ) {
    			col.motorTorque = -tork;
    		}
    		if ( col.rpm < 0 ) {
    			col.motorTorque = tork;
    		}
		
		}
	}
    
    
    
    
    
}




/// <summary>
/// This version can be used 
/// </summary>
public class WheelsRender: MonoBehaviour {

	private WheelCollider	col = null;
	private Context			ctx = null;
	private ModelContext	mctx = null;

	private RaycastHit		hit1;
	private int 			frameCount = 0;


	// Only use this to find Hit stuff
	private WheelHit hit;
	private bool floorcontact;

	// Get starting position so we dont keep making small changes
	// each position.
	private Vector3	startPos = new Vector3( 999, 999, 999);

	// used to calculate a lower position
	private Vector3		lp;

	// Calculated suspension distance to move things
	// with respect to the wheel base.
	private float suspensionDistance = 0;

	// Rotation of the wheel
	private float wrot = 0;
	
	// Allow for some addition compresion
	public float		adjCoef = 0f;

	// Use this to name of wheelcollider associated with this
	// object to render.  Normally <myName + Col> 
	private String	colname = String.Empty;

	
	public float rotCoef = 1f;
	public float movCoef = 1f;
	
	public float radius = 0.03f;


	// Use this once and get the name
	void Start() {

		ctx = Context.getContext();
		mctx = gameObject.transform.root.gameObject.GetComponent<ModelContext>();

		// Get the name of the wheel collider
		colname = gameObject.name + "Col";
		
		rotCoef = 1f;
		
		float tf = 0f;
		tf = ctx.curItem.getParamNum( name + ".rotCoef", 0 );
		if ( tf > GameItem.P_ERR ) {
			rotCoef = tf;
		}

		tf = ctx.curItem.getParamNum( name + ".movCoef", 0 );
		if ( tf > GameItem.P_ERR ) {
			movCoef = tf;
		}

		tf = ctx.curItem.getParamNum( name + ".adjCoef", 0 );
		if ( tf > GameItem.P_ERR ) {
			adjCoef = tf;
		}

	}


	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update() {
		frameCount++;
		
		if (ctx == null) {
			return;
		}

		if (ctx.ctl == null) {
			return;
		}


		// Get the wheel collider
		if ( mctx == null ) {
			return;
		}
		col = (WheelCollider)mctx.wheels[ colname ];

		if (col == null) {
			return;
		}
		
		if ( startPos.y == 999f ) {
			startPos = transform.parent.localPosition;
		}
		
    	float dist = 0f;
    	float ldist = 0f;
    	
    	if ( Physics.Raycast(col.transform.position, -col.transform.up, out hit1, col.suspensionDistance + col.radius)) {
    		floorcontact = true;
    		dist =  ( hit1.point - col.transform.position ).magnitude - col.radius;
    		ldist = ( hit1.point - col.transform.position ).magnitude;
    	}
    	else {
    		floorcontact = false;
    		dist = col.suspensionDistance;
    		ldist = col.suspensionDistance;
    	}
    	
		lp = startPos;

		lp.y = lp.y - dist + adjCoef;
		
		transform.parent.localPosition = lp;
  	
		wrot = Mathf.Repeat(wrot + Time.deltaTime * col.rpm * rotCoef*360/60, 360.0f);
		transform.localRotation = Quaternion.Euler( 0, col.steerAngle, wrot);
	}     

}
