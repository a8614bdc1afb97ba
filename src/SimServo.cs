/*
 * Drives a controlled physics part from one channel of a controlling part. FixedUpdate samples
 * that channel, passes it through a CVServo that limits how fast the position changes, and maps
 * the result linearly with servoLinkRatio and servoLinkTrim into servoSignal. Update then writes
 * servoSignal onto the controlled part's bObj and fObj transforms as either a position or an
 * angle. Start must run first to load parameters and seed the servo, and findControlledPart links
 * the output target.
 */
using UnityEngine;

public class SimServo : SimPart{

	//controlled part
	//
	private PhysicsPart controlledPart_;
	private string controlledPartName_ = string.Empty;
	private string controlledPartType_ = string.Empty;


	private float inputChanel=0;
	private float startValue=0;
	private float signal=0;
	private float servoSignal = 0;

	private string breakPartName="none";
	private string controlledAxisName="z";
	private string controlledPartMovement="rotate";
	private float servoLinkRatio=-0.7f;
	private float servoLinkTrim=0.7f;
	private float servoSpeed=0.1f;
	private float servoSpeed1 = 3.0f;
	private float servoType=1;
	
	
	private CVServo servo = new CVServo();

	/// <summary>
	/// Fixed scale from servoSignal to degrees in rotate mode; it is not read from parameters, so a
	/// signal of 0.5 becomes 22.5 degrees.
	/// </summary>
	private float degree=45;

	public SimServo(string t, string n):
	base(t, n)
	{
	}

	public string controlledPartName {
		get {return controlledPartName_;}
		set {controlledPartName_=value;}
	}
	
	public string controlledPartType{
		get {return controlledPartType_;}
		set {controlledPartType_=value;}
	}
	
	public PhysicsPart controlledPart {
		get {return controlledPart_;}
		set {controlledPart_=value;}
	}

	
	public void  Awake (){
	}
	
	/// <summary>
	/// Like Awake, Update, FixedUpdate and Close in this class, this is declared without override,
	/// so it runs only when called through a SimServo reference; base.Start loads the input link
	/// and debug flag before the servo parameters.
	/// </summary>
	public void Start (){
		base.Start();
		controlledPartName_ = pr.getParamVal(controlledPartName_, "controlledPartName");
		controlledPartType_ = pr.getParamVal(controlledPartType_, "controlledPartType");
		inputChanel =     pr.getParamNum(inputChanel,  "inputChanel");
		breakPartName =     pr.getParamVal(breakPartName,  "breakPartName");
		controlledAxisName =     pr.getParamVal(controlledAxisName,  "controlledAxisName");
		controlledPartMovement =     pr.getParamVal(controlledPartMovement,  "controlledPartMovement");
		servoLinkRatio =     pr.getParamNum(servoLinkRatio,  "servoLinkRatio");
		servoLinkTrim =     pr.getParamNum(servoLinkTrim,  "servoLinkTrim");
		servoSpeed =     pr.getParamNum(servoSpeed,  "servoSpeed");
		servoType =     pr.getParamNum(servoType,  "servoType");
		startValue =     pr.getParamNum(startValue,  "startValue");
		if (startValue>+1f) startValue=+1f; if (startValue<-1f)  startValue=-1f;
		servo.setPosition(startValue);
		servo.setServoSpeed(servoSpeed);
		servo.setServoType((int)servoType);
		signal=startValue;
	}
	
	public void Update (float dt){

		if (controlledPart_ == null) return;

		// Each branch replaces the whole local vector, so the two axes not named are forced to
		// zero every frame; a movement other than move or rotate leaves the transforms untouched.
		float control=servoSignal;

		if (controlledPartMovement == "move"){
			if (controlledAxisName == "x"){ if (controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localPosition = new Vector3(control,0f,0f);
											if (controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localPosition = new Vector3(control,0f,0f);}
			if (controlledAxisName == "y"){ if (controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localPosition = new Vector3(0f,control,0f);
											if (controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localPosition = new Vector3(0f,control,0f);}
			if (controlledAxisName == "z"){ if (controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localPosition = new Vector3(0f,0f,control);
											if (controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localPosition = new Vector3(0f,0f,control);}
		}
		if (controlledPartMovement == "rotate"){
			control*=degree;
			if (controlledAxisName == "x")
			{ if (controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localEulerAngles = new Vector3(control, 0f, 0f);
			  if (controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localEulerAngles = new Vector3(control, 0f, 0f);}
			if (controlledAxisName == "y")
			{ if (controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localEulerAngles = new Vector3(0f, control, 0f);
			  if (controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localEulerAngles = new Vector3(0f, control, 0f);
			}
			// The z rotation is negated, so a servoSignal of 0.5 yields -22.5 degrees about z,
			// while x and y get +22.5.
			if (controlledAxisName == "z")
			{ if (controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localEulerAngles = new Vector3(0, 0, -control);
			  if (controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localEulerAngles = new Vector3(0, 0, -control);
			}
		}
	}
		
	public void  FixedUpdate (float fdt){

		//********************************************************
		// locate controling module and get stick deflection
		//********************************************************

		if (controllingPart == null) return;

		// Two-state mode: a reading above 0.2 sets the target to 0 and anything else sets it to 1.
		// The slew speed is servoSpeed while the target is 1 and servoSpeed1 while it is 0, and
		// the servo position then goes through the same linear link mapping as the normal path.
		if (servoType == 9){ //neg one bit servo
			float bit = controllingPart.getControlData(inputChanel);
			if (bit > 0.2){ bit = 0f; } else { bit = 1f;}
			if (bit == 1f) { servo.setServoSpeed(servoSpeed);}
			if (bit == 0f) { servo.setServoSpeed(servoSpeed1);}
			signal = bit;
			signal = servo.getPosition(signal, fdt); 
			servoSignal =  servoLinkRatio * signal + servoLinkTrim;
		}
		else { //normal servo
			// With the default link ratio -0.7 and trim 0.7, a servo position of 1 maps to 0 and
			// -1 maps to 1.4, so the output can leave [-1, 1] until channel 1 clamps it.
			signal = controllingPart.getControlData(inputChanel);
			servoSignal = servo.getPosition(signal, fdt); 
			servoSignal = servoLinkRatio * servoSignal + servoLinkTrim;
		}

		

	}
	
	public void  Close (){
	}
	
	/// <summary>
	/// Channel 1 clamps servoSignal in place, so the next Update also sees the clamped value until
	/// FixedUpdate recomputes it; channel 2 returns it unclamped, and any other channel returns
	/// startValue.
	/// </summary>
	public override float getControlData(float channel){
		if (channel == 1f){
			if (servoSignal > 1f) {servoSignal=1f;}
			if (servoSignal < -1f){servoSignal=-1f;}
			return servoSignal;
		} else if (channel == 2f){
			return servoSignal;
		} else { 
			return startValue; 
		}
	}

	//lightweight thruster/control surface discovery
	//
	public void findControlledPart(PhysicsPart[] parts){
		// Links the last part whose name and type match the configured target and keeps the
		// previous link when none match; until a link exists, Update does nothing.
		if (parts == null) return ;
		for (int i =0; i< parts.Length; i++ ) {
			if (parts[i].name ==  controlledPartName_) { 
				if(parts[i].type == controlledPartType_) { 
					controlledPart_ = parts[i];
				}
			}
		}
	} 



}
