/*
 * Turns an analog reading from the controlling part into an on/off control value of 0 or 1.
 * FixedUpdate reads channel 2 of that part whatever inputChanel holds, compares it with
 * servoLinkRatio as a threshold and optionally inverts the result. Other parts read the result
 * through getControlData. Start loads the threshold, inversion flag and start value from pr after
 * the base link parameters.
 */
using UnityEngine;

public class SimSwitch : SimPart{
	//controlled part
	//
	private PhysicsPart controlledPart_;
	private string controlledPartName_ = string.Empty;
	private string controlledPartType_ = string.Empty;


	
	
	private float inputChanel=0;
	private float inverted=0;

	private float startValue=0;
	
	private float signal=0;
	private float controlSignal = 0;
	

	private string breakPartName="none";

	private float servoLinkRatio=-0.7f;





	public SimSwitch(string t, string n):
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
	
	public void Start (){
		base.Start();
		inputChanel =     pr.getParamNum(inputChanel,  "inputChanel");
		breakPartName =     pr.getParamVal(breakPartName,  "breakPartName");
		servoLinkRatio =     pr.getParamNum(servoLinkRatio,  "servoLinkRatio");
		inverted = pr.getParamNum(inverted,  "inverted");
		startValue =     pr.getParamNum(startValue,  "startValue");
	}

	public override float getControlData(float channel){
		if (channel == 1f){
			if (controlSignal > 1f) {controlSignal=1f;}
			if (controlSignal < -1f){controlSignal=-1f;}
			return controlSignal;
		} else if (channel == 2f){
			return controlSignal;
		} else { 
			return startValue; 
		}
	}

	public void  Update (float dt){
		
	}
	
	public void  FixedUpdate (float fdt){
		
		//********************************************************
		// locate controling module and get stick deflection
		//********************************************************
		
		if (controllingPart == null) return;
		
		signal = controllingPart.getControlData(2f);
		
		
		// The sign of the threshold picks the direction. With the default -0.7, a reading of -0.8
		// switches on and -0.5 switches off, while a threshold of 0.3 switches on at 0.3 and
		// above.
		if (servoLinkRatio >=0){
			if (signal >= servoLinkRatio) {controlSignal= 1f;} else { controlSignal= 0f;}
		}else{
			if (signal <= servoLinkRatio) {controlSignal= 1f;} else { controlSignal= 0f;}
		}
		
		// Any negative inverted value swaps 0 and 1; zero or a positive value leaves the result as
		// it is.
		if (inverted < 0f){
			if (controlSignal == 1f){ controlSignal= 0f; } else { controlSignal= 1f; }
		}
		
		
	} 
	
	public void  Close (){
	}

	//lightweight thruster/control surface discovery
	//
	public void findControlledPart(PhysicsPart[] parts){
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
