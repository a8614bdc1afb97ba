/*
 * Produces a one-channel stabilizing control signal. Each physics step it reads the stick input
 * from a part matched by name and type, and takes one axis of the model's local angular velocity.
 * It passes both, with the configured rates and gains, to that axis's AxisGyro and clamps the
 * result to [-1, 1]. Start must run first to load the props.dat values and turn gyroAxis into an
 * index. findControllingPart must also have been given the part list before FixedUpdate can read
 * any input. Other parts read the result through getControlData, which can invert it.
 */
using UnityEngine;

public class SimGyro: SimPart
{
	//--- Properties (set by props.dat)
	private float input1Chanel=1;
	private string input1Name="none";
	private string input1Type="none";
	private float input2Chanel=1;
	private string input2Name="none";
	private string input2Type="none";

	/// <summary>
	/// Rates are given in rotations per second and turned into radians per second in FixedUpdate by
	/// multiplying by pi2, so the default 5 becomes about 31.4 rad/s.
	/// </summary>
	private float resolutionMaxRotationsPerSec=5;
	private float resolutionMinRotationsPerSec=0.0002f;

	private float headingHoldMaxRotationsPerSec=2;
	/// <summary>
	/// Converted to radians before use: the default 30 degrees becomes 30*2π/360 ≈ 0.524.
	/// </summary>
	private float headingHoldRangeDegree=30;
	private float gyroControlGain=0;
	private float gyroRateGain=1;
	private float gyroHeadingHoldGain=1;
	private float enableControlMix=1;
	private float enableHeadingHoldMix=1;
	private string gyroAxis="y";
	/// <summary>
	/// Any non-zero value negates the output in getControlData; the stored controlSignal keeps the
	/// uninverted sign.
	/// </summary>
	private float reverseDirection=0;

	/// <summary>
	/// Passed to the axis update; Start forces any value other than 1 or 2 back to 1.
	/// </summary>
	private float softwareVersion=1;
	
	//--- Properties (cached/ calculated)
	private float controlSignal;
	private float controlData1;
	private float controlData2;

	private ControlDataInterface controllingPart1;
	private ControlDataInterface controllingPart2;

	/// <summary>
	/// One AxisGyro per axis, so each keeps its own state; reset clears all three, but FixedUpdate
	/// updates only the selected one.
	/// </summary>
	private AxisGyro gyroX=new AxisGyro("X-Axis");
	private AxisGyro gyroY=new AxisGyro("Y-Axis");
	private AxisGyro gyroZ=new AxisGyro("Z-Axis");

	private Vector3 normVect=new Vector3();
	
	private float pi2=2.0f*Mathf.PI;

	/// <summary>
	/// Axis index 0 = x, 1 = y, 2 = z, set from gyroAxis in Start; an unrecognized axis string
	/// leaves the default 1.
	/// </summary>
	private float gyroAxisVal=1;

	public SimGyro(string t,string n): base(t,n) { }

	//---------------------------------------
	public void reset() {
		gyroX.reset();
		gyroY.reset();
		gyroZ.reset();
	}
	//---------------------------------------
	
	//---------------------------------------
	public float getNumberOfChannels(){
		return 1;
	}
	//---------------------------------------
	public override float getControlData(float channel){
		// Only channel 1 carries a signal; every other channel returns 0.
		if(channel==1){
			if(reverseDirection==0){
				return controlSignal;
			}else{
				return -controlSignal;
			}
		}
		return 0;
	}

	//---------------------------------------
	public override void findControllingPart(ControlDataInterface[] parts){
		if(debug==1){
			Debug.Log ("SimGyro: findControllingPart:  name="+name+" inputName,Type="+input1Name+" "+input1Type);
		}
		if(parts==null){return;}
		for (int ii=0; ii<parts.Length; ii++) {
			if(debug==1){
				Debug.Log("cpart name="+parts[ii].name+" type="+parts[ii].type);
			}
			// Both inputs are checked against every part, so if several parts share a name and
			// type the last one in the array wins. With no match the field stays null and
			// FixedUpdate keeps the previous input value, initially 0.
			if(parts[ii].name==input1Name && parts[ii].type==input1Type){
				controllingPart1=parts[ii];
				if(debug==1){
					Debug.Log("FOUND cpart name="+parts[ii].name+" type="+parts[ii].type);
				}
			}
			if(parts[ii].name==input2Name && parts[ii].type==input2Type){
				controllingPart2=parts[ii];
			}
		}
	}
	

	//---------------------------------------
	public void FixedUpdate(float dt){
		

		// Each input is read only when its source was found; otherwise the cached value from an
		// earlier step is reused.
		if (controllingPart1!=null) {
			controlData1 = controllingPart1.getControlData (input1Chanel);
		}
		
		if (controllingPart2!=null) {
			controlData2 = controllingPart2.getControlData (input2Chanel);
		}


		if(gyroAxisVal==0){controlSignal=gyroX.updateGyroAxis(softwareVersion, dt, controlData1,  
	                      mctx.localAngularVelocity.x,
	                      resolutionMinRotationsPerSec*pi2,
		                  resolutionMaxRotationsPerSec*pi2,
		                  headingHoldMaxRotationsPerSec*pi2,
		                  headingHoldRangeDegree*pi2/360.0f,
		                  gyroControlGain,
		                  gyroRateGain,
		                  gyroHeadingHoldGain,
		                  enableControlMix,
		                  enableHeadingHoldMix
		                  );
		}

		// The Y rate is negated before use, unlike X and Z, so this axis uses the opposite sign
		// convention from the other two.
		if(gyroAxisVal==1){controlSignal=gyroY.updateGyroAxis(softwareVersion, dt, controlData1,  
	                      -mctx.localAngularVelocity.y,
	                      resolutionMinRotationsPerSec*pi2,
	                      resolutionMaxRotationsPerSec*pi2,
	                      headingHoldMaxRotationsPerSec*pi2,
	                      headingHoldRangeDegree*pi2/360.0f,
	                      gyroControlGain,
	                      gyroRateGain,
	                      gyroHeadingHoldGain,
	                      enableControlMix,
	                      enableHeadingHoldMix
                          );
		}
		if(gyroAxisVal==2){controlSignal=gyroZ.updateGyroAxis(softwareVersion, dt, controlData1,  
	                  mctx.localAngularVelocity.z,
                      resolutionMinRotationsPerSec*pi2,
                      resolutionMaxRotationsPerSec*pi2,
                      headingHoldMaxRotationsPerSec*pi2,
                      headingHoldRangeDegree*pi2/360.0f,
                      gyroControlGain,
                      gyroRateGain,
                      gyroHeadingHoldGain,
                      enableControlMix,
                      enableHeadingHoldMix
                          );
		}


		// Clamped after the axis update, so readers of getControlData always get a value within
		// [-1, 1], or its negation when reversed.
		if(controlSignal>1){controlSignal=1;}
		if(controlSignal<-1){controlSignal=-1;}
		
		if(debug==1){
			string exists1=string.Empty;
			if(controllingPart1!=null){exists1="Found:";}else{exists1="Not Found:";}
			Debug.Log("gyro "+name+" input="+controlData1+" output: "+
			          controlSignal+" Input: "+exists1+" "+input1Name+" "+input1Type
			          +" "+gyroAxisVal
			          );
		}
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
		
		resolutionMaxRotationsPerSec=pr.getParamNum(resolutionMaxRotationsPerSec,"resolutionMaxRotationsPerSec");
		resolutionMinRotationsPerSec=pr.getParamNum(resolutionMinRotationsPerSec,"resolutionMinRotationsPerSec");
		headingHoldMaxRotationsPerSec=pr.getParamNum(headingHoldMaxRotationsPerSec,"headingHoldMaxRotationsPerSec");
		headingHoldRangeDegree=pr.getParamNum(headingHoldRangeDegree,"headingHoldRangeDegree");
		
		gyroControlGain=pr.getParamNum(gyroControlGain,"gyroControlGain");
		
		gyroRateGain=pr.getParamNum(gyroRateGain,"gyroRateGain");
		gyroHeadingHoldGain=pr.getParamNum(gyroHeadingHoldGain,"gyroHeadingHoldGain");
		enableControlMix=pr.getParamNum(enableControlMix,"enableControlMix");
		enableHeadingHoldMix=pr.getParamNum(enableHeadingHoldMix,"enableHeadingHoldMix");

		gyroAxis=pr.getParamVal(gyroAxis,"gyroAxis");
		reverseDirection=pr.getParamNum(reverseDirection,"reverseDirection");
		softwareVersion=pr.getParamNum(softwareVersion,"softwareVersion");

		// Matches a single letter in either case; the comparison is exact, so a value such as " y"
		// matches nothing and keeps the Y default.
		if(gyroAxis=="x" || gyroAxis=="X"){gyroAxisVal=0;}
		if(gyroAxis=="y" || gyroAxis=="Y"){gyroAxisVal=1;}
		if(gyroAxis=="z" || gyroAxis=="Z"){gyroAxisVal=2;}

		if(softwareVersion!=1 && softwareVersion!=2){
			softwareVersion=1;
		}

		Debug.Log ("SimSGyro: Start: debug="+debug);

	}
}
