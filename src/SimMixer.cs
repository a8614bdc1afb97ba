/*
 * Blends two control inputs into one signal clamped to [-1, 1]. findControllingPart binds the two
 * sources by name and type, and FixedUpdate caches their current values. getControlData then
 * computes the mix on demand from those cached values, so a read before FixedUpdate sees the
 * previous step's inputs. controlMode 0 gives a weighted sum, 1 replaces it with a value driven by
 * the body's speed, and 3 scales input 1 by a share set by input 2. findControlledPart separately
 * binds a PhysicsPart by name and type and exposes it through controlledPart.
 */
using UnityEngine;

public class SimMixer: SimPart
{
//--- Properties (set by props.dat)
	private float inputChanel;
	private float input1Chanel=1;
	private string input1Name="none";
	private string input1Type="none";
	private float input2Chanel=1;
	private string input2Name="none";
	private string input2Type="none";
	private float linkRatio1=1; // servo throw, moment or force per unit on input signal.
	private float linkRatio2=1; // servo throw, moment or force per unit on input signal.
	
	private float controlMode=0;// 0 or 1, if 1 use mode1LinkRatio, mode1LowSpeedMPH and mode1HighSpeedMPH
	private float mode1LinkRatio;// if 1 control mode is to change ratio depending on speed
	private float mode1LowSpeedMPH; // lowest value will be reduced to mode1LowSpeedMPH
	private float mode1HighSpeedMPH=0.5f; // highest value will be reduced to mode1HighSpeedMPH
	
	private string controlledPartName_=string.Empty;
	private string controlledPartType_=string.Empty;
	

//--- Properties (cached/ calculated)
	private PhysicsPart controlledPart_;
	private float controlData1;
	private float controlData2;

	private SimPart controllingPart1;
	private SimPart controllingPart2;
	
	/// <summary>
	/// Last computed output, overwritten on every getControlData call.
	/// </summary>
	private float output;

	
	
	//---------------------------------------
	public string controlledPartName{set{controlledPartName_=value;}get{return controlledPartName_;}}
	public string controlledPartType{set{controlledPartType_=value;}get{return controlledPartType_;}}
	public PhysicsPart controlledPart{set{controlledPart_=value;}get{return controlledPart_;}}
	
	public SimMixer(string t,string n): base(t,n){
	
	}
	//---------------------------------------
	public void Awake() {
	
	}
	
	//---------------------------------------
	public void Start() {
			base.Start ();


		input1Chanel=pr.getParamNum(input1Chanel,"input1Chanel");
		input1Name=pr.getParamVal(input1Name,"input1Name");
		input1Type=pr.getParamVal(input1Type,"input1Type");
		input2Chanel=pr.getParamNum(input2Chanel,"input2Chanel");
		input2Name=pr.getParamVal(input2Name,"input2Name");
		input2Type=pr.getParamVal(input2Type,"input2Type");
		
		linkRatio1=pr.getParamNum(linkRatio1,"linkRatio1");
		linkRatio2=pr.getParamNum(linkRatio2,"linkRatio2");
		controlMode=pr.getParamNum(controlMode,"controlMode");
		mode1LowSpeedMPH=pr.getParamNum(mode1LowSpeedMPH,"mode1LowSpeedMPH");
		mode1HighSpeedMPH=pr.getParamNum(mode1HighSpeedMPH,"mode1HighSpeedMPH");
		mode1LinkRatio=pr.getParamNum(mode1LinkRatio,"mode1LinkRatio");
		

	}
	//---------------------------------------
	public void Update(float dt) {
	}

	//---------------------------------------
	public void FixedUpdate(float fdt){
		// Only caches the inputs; the mix itself is computed lazily in getControlData.
		if (controllingPart1!=null) {
			controlData1 = controllingPart1.getControlData (input1Chanel);
		}
		
		if (controllingPart2!=null) {
			controlData2 = controllingPart2.getControlData (input2Chanel);
		}
		
	}
	
	//---------------------------------------
	public override float getControlData(float channel){
		// The channel argument only appears in the log line: every channel gets the same mix. For
		// example, both ratios 1 with inputs 0.6 and 0.7 give 1.3, which the final clamp cuts to
		// 1.
		output=linkRatio1*controlData1+linkRatio2*controlData2;
		if(controlMode==1 && mctx!=null){
			try{
			float speed=mctx.body.velocity.magnitude;
			// The speed magnitude in m/s is multiplied by 2.2369 to give mph and then clamped into
			// [mode1LowSpeedMPH, mode1HighSpeedMPH].
			speed=speed*2.2369f;
			if(speed<mode1LowSpeedMPH){speed=mode1LowSpeedMPH;}
			if(speed>mode1HighSpeedMPH){speed=mode1HighSpeedMPH;}
			// When the range is wider than 0.1, speed maps linearly onto [-1, 1] and is scaled by
			// mode1LinkRatio, replacing the input mix entirely. With the defaults low 0 and high
			// 0.5, a speed of 0.25 gives 0. A narrower range keeps the weighted sum.
			if(Mathf.Abs(mode1HighSpeedMPH-mode1LowSpeedMPH)>0.1f){
				output=(speed-mode1LowSpeedMPH)*2/(mode1HighSpeedMPH-mode1LowSpeedMPH) -1;
				output=output*mode1LinkRatio;
			}
			// NaN is the only value not equal to itself, so this resets a NaN result to 0.
			if(output!=output){output=0;}
			}catch(System.Exception ex){
				Debug.Log(ex.Message);
			}
		}
		if(controlMode==3){
			// Mix mode
			// Allow to mix two comands, by using link ratio as a % of base input
			float share=Mathf.Abs(linkRatio2);
			// controlData2 is mapped from [-1, 1] to [0, 1], inverted when linkRatio2 is negative.
			// |linkRatio2|, capped at 1, is a fixed share, and input 2 fills the remaining share.
			// With linkRatio2 0.5, controlData2 values of -1, 0 and 1 give factors 0.5, 0.75 and
			// 1.0. linkRatio1 times input 1 is multiplied by that factor.
			float input2Share=(controlData2+1)/2;
			if(linkRatio2<0){
				input2Share=(-controlData2+1)/2;
			}
			if(share>1){share=1;}
			input2Share=input2Share*(1-share);
			share=share+input2Share;
			
			output=linkRatio1*controlData1*share;
		}
		
		if(output>1){output=1;}
		if(output<-1){output=-1;}
		
		if(debug==1){
			UnityEngine.Debug.Log ("SimMixer "+name+" ch="+channel+" ret="+output+" controlData1="+controlData1+" controlData2="+controlData2);
		}
		return output;
	}
	//---------------------------------------
	public override void findControllingPart(ControlDataInterface[] parts){
			if(parts==null){return;}
			for (int ii=0; ii<parts.Length; ii++) {
				if(parts[ii].name==input1Name && parts[ii].type==input1Type){
					// The cast throws InvalidCastException if a matched part is not a SimPart.
					controllingPart1=(SimPart)parts[ii];
				}
				if(parts[ii].name==input2Name && parts[ii].type==input2Type){
					controllingPart2=(SimPart)parts[ii];
				}
			}
	}
	
	
	//---------------------------------------
	public void Close() {
	}
	
	//---------------------------------------
	public void findControlledPart(PhysicsPart[] parts){
			if(parts==null){return;}
			for (int ii=0; ii<parts.Length; ii++) {
				// The last match wins if several parts share name and type; no match leaves
				// controlledPart_ unchanged.
				if(parts[ii].name==controlledPartName_ && parts[ii].type==controlledPartType_){
					controlledPart_=parts[ii];
					UnityEngine.Debug.Log("Servo "+name+" controls wingsurface "+controlledPart_.name);
				}
			}
	}
	
}
