/*
 * Simulates an engine driving up to four geared shafts. Start loads the gear ratios, one-way
 * flags, power curve and throttle source. Each FixedUpdate reads the throttle and looks up
 * available power on the curve at the current speed. It cuts that power as speed nears the
 * throttle-set target, converts it to torque, subtracts the shaft load torques and divides by the
 * reported rotating inertia to integrate angular velocity. Speed runs internally on a fixed scale
 * of maxRPM1 and is rescaled to maxRPM for output. Driven parts report load and inertia through
 * getDrifeshaftRPM, which the next FixedUpdate uses, and read shaft speed from it.
 */
using UnityEngine;

public class SimMotor: SimPart, GearBoxInterface
{
//--- Properties (set by props.dat)
	private float inputThrotChanel=1;
	private string inputThrotName="none";
	private string inputThrotType="none";
	private float startDelay=1;
	
	private float maxRPM=7000;
	/// <summary>
	/// Watts sampled at evenly spaced points across 0..maxRPM1 of internal speed; six points sit at
	/// 0, 400, 800, 1200, 1600 and 2000. Start replaces this with the powerCurveWatts parameter
	/// list.
	/// </summary>
	private float[] powerCurveWatts={0f,90f,120f,150f,150f,140f};
	/// <summary>
	/// Part of the [-1, 1] throttle range held open as idle: 0.08 lifts the lowest throttle to
	/// -0.92, which is 4% of power.
	/// </summary>
	private float cutoffTrim=0.08f;
	
	private float motorRotatingMass=0.1f;
	private float motorRotatingMassDiam=1.0f;
	
	//--- Properties (Arrays, handle drive shafts)
	private static int shaftN=4;
	private float[] appliedT=new float[shaftN];
	private float[] rotMI=new float[shaftN];
	private float[] gearRatio=new float[shaftN];
	private float[] oneWayBB=new float[shaftN];
	private float[] shaftRPM=new float[shaftN];
	private float[] oneWayVelocity=new float[shaftN];
	private float[] oneWayRPM=new float[shaftN];
	
	private float engineBrakingCoef=1.0f;

	//--- Properties (cached, hidden)
	private float maxRPM1=2000f;
	
	private string breakPartName=string.Empty;

    //--- Properties (cached/ calculated)
	private ControlDataInterface controllingPartThrot;
	
	/// <summary>
	/// Multiplies the output RPM, so output ramps up from 0 during startDelay; once past startDelay
	/// it is reset to 1 each step.
	/// </summary>
	private float timeWorking;
	
	private float throtControl;
	
	private float currentRPM=0;
	private float currentMaxPowerWatts=0;
	private float currentPowerWatts=0;
	private float currentTorque=0;
	private float maxPowerWatts=0;
	private float motorMI=0;
	private float totalAppliedTorque=0;
	private float totalRotMI=0;
	private float currentVelocity=0;
	private float currentEnergy=0;
	private float currentRPM1=0;

	private float curThrot;

	/// <summary>
	/// Index of the reference shaft whose gear ratio all torques and inertias are referred to;
	/// nothing shown ever changes it from 0.
	/// </summary>
	private int refShaft=0;

	//--- Methods (constructor)
	public SimMotor(string t,string n): base(t,n) { }

	//--- Methods
	public void Start() {
		base.Start ();
		
		timeWorking=0;

		currentRPM=0;
		currentVelocity=0;
		currentPowerWatts=0;
		throtControl=-1;

		// Defaults before parameters: every shaft runs 1:1 except shaft 2 at 5:1, and only shaft 1
		// is one-way.
		for (var cnt=0;cnt<gearRatio.Length;cnt++) {
			gearRatio[cnt]=1;
			if(cnt==1){gearRatio[cnt]=5;}
		}
		for (var cnt=0;cnt<oneWayBB.Length;cnt++) {
			oneWayBB[cnt]=0;
			if(cnt==0){oneWayBB[cnt]=1;}
		}
		for (var cnt=0;cnt<oneWayVelocity.Length;cnt++) {
			oneWayVelocity[cnt]=0;
		}
		for (var cnt=0;cnt<oneWayRPM.Length;cnt++) {
			oneWayRPM[cnt]=0;
		}
		for (var cnt=0;cnt<shaftRPM.Length;cnt++) {
			shaftRPM[cnt]=0;
		}

		breakPartName=pr.getParamVal(breakPartName,"breakPartName");
		cutoffTrim=pr.getParamNum(cutoffTrim,"cutoffTrim");
		debug=pr.getParamNum(debug,"debug");

		gearRatio[0]=pr.getParamNum(gearRatio[0],"driveshaft1GearRatio");
		gearRatio[1]=pr.getParamNum(gearRatio[1],"driveshaft2GearRatio");
		gearRatio[2]=pr.getParamNum(gearRatio[2],"driveshaft3GearRatio");
		gearRatio[3]=pr.getParamNum(gearRatio[3],"driveshaft4GearRatio");

		oneWayBB[0]=pr.getParamNum(oneWayBB[0],"driveshaft1OneWayBB");
		oneWayBB[1]=pr.getParamNum(oneWayBB[1],"driveshaft2OneWayBB");
		oneWayBB[2]=pr.getParamNum(oneWayBB[2],"driveshaft3OneWayBB");
		oneWayBB[3]=pr.getParamNum(oneWayBB[3],"driveshaft4OneWayBB");

		engineBrakingCoef=pr.getParamNum(engineBrakingCoef,"engineBrakingCoef");

		inputThrotChanel=pr.getParamNum(inputThrotChanel,"inputThrotChanel");
		inputThrotName=pr.getParamVal(inputThrotName,"inputThrotName");
		inputThrotType=pr.getParamVal(inputThrotType,"inputThrotType");
		
		maxRPM=pr.getParamNum(maxRPM,"maxRPM");
		
		motorRotatingMass=pr.getParamNum(motorRotatingMass,"motorRotatingMass");
		motorRotatingMassDiam=pr.getParamNum(motorRotatingMassDiam,"motorRotatingMassDiam");
		motorMI=computeMI(0.5f,motorRotatingMass,motorRotatingMassDiam);
		
		// A missing or overlong list keeps the current curve.
		powerCurveWatts=readArray(pr,"powerCurveWatts");
		
		// The throttle source is also stored in the inherited inputName and inputType fields.
		inputName= inputThrotName;
		inputType= inputThrotType;
	}
	
	//---------------------------------------
	public float getThrotPos(){
		return curThrot;
	}
	
	//---------------------------------------
	public void FixedUpdate(float fdt){
		timeWorking=timeWorking+fdt;
		if(timeWorking>startDelay){timeWorking=1;}

		if (controllingPart!=null) {
			throtControl = controllingPart.getControlData (inputThrotChanel);
		}

		if(throtControl<-1){throtControl=-1;}
		if(throtControl>1){throtControl=1;}
		// curThrot is the 0..1 stick position taken before the idle floor, so getThrotPos reports
		// 0 at closed throttle even while the motor idles.
		curThrot=(throtControl+1)/2;

		if(throtControl<-1+cutoffTrim){throtControl=-1+cutoffTrim;}

		if(throtControl<-1){throtControl=-1;}
		if(throtControl>1){throtControl=1;}


		// Keeps the speed at least 1 so the torque formula below never divides by zero.
		if(currentRPM1<1){currentRPM1=1;}

		// The speed ratio is looked up on the curve. With the default curve and currentRPM1 1000,
		// the ratio 0.5 falls at index 2.5, halfway between 120 and 150, giving 135 W.
		currentMaxPowerWatts=getCurveValue1NL(currentRPM1/maxRPM1,powerCurveWatts);
		currentPowerWatts=currentMaxPowerWatts*(throtControl+1)*0.5f;

		// This is a governor. The speed ratio is divided by the throttle fraction, and power fades
		// linearly to zero as that value goes from 0.95 to 1.05. At half throttle, 1000 of 2000
		// gives 1.0 and keeps half the power.
		float governorFactor=Mathf.Abs(currentRPM1)/maxRPM1/((throtControl+1)*0.5f);
		governorFactor=1-getPropValue(governorFactor,0.95f,1.05f);
		currentPowerWatts=currentPowerWatts*governorFactor;

		if(debug==2){
			Debug.Log ("currentMaxPowerWatts="+currentMaxPowerWatts+" currentPowerWatts="+currentPowerWatts+
			           " t="+governorFactor+" throt="+(throtControl+1)*0.5f+" rpm="+currentRPM1);
		}
		
		totalAppliedTorque=0;
		totalRotMI=0;
		for (int cnt=0; cnt<appliedT.Length; cnt++) {
			totalAppliedTorque=totalAppliedTorque+appliedT[cnt];
			totalRotMI=totalRotMI+rotMI[cnt];
		}
		// Motor inertia is added only when some shaft reports inertia, so an unloaded motor keeps
		// totalRotMI at 0 and the guard below holds acc at 0.
		if(totalRotMI>0){totalRotMI=totalRotMI+motorMI;}
		// Watts divided by 746 gives horsepower, and hp*5252/rpm gives torque in pound-feet; 135 W
		// at 1000 gives about 0.95.
		currentTorque=currentPowerWatts/746f*5252/Mathf.Abs(currentRPM1);

		if(debug==2){
			Debug.Log ("1currentTorque="+currentTorque+ " currentRPM1="+currentRPM1+" totalRotMI="+totalRotMI);
		}

		// With zero power, such as when the governor has cut it, the motor brakes with a negative
		// torque based on the curve's power at this speed times engineBrakingCoef.
		if(currentTorque==0 && currentRPM1>=1){
			currentTorque=-engineBrakingCoef*(currentMaxPowerWatts/746f)*5252/currentRPM1;
		}
		
		// Motor torque is scaled by maxRPM1/maxRPM (2000/7000 by default) and referred to the
		// reference shaft's ratio before the load is subtracted.
		float acc=(currentTorque*(maxRPM1/maxRPM)/gearRatio[refShaft]-totalAppliedTorque)/totalRotMI;
		if(debug==2){
			Debug.Log("acc="+acc);
		}

		if(totalRotMI==0){acc=0;}
		
		// Zero inertia, NaN and infinite results all give zero acceleration, and finite values are
		// limited to ±1000, so one bad step cannot blow up the speed.
		if(acc!=acc){acc=0;}
		if(acc==Mathf.Infinity || acc==Mathf.NegativeInfinity){acc=0;}

		float maxAcc=1000;
		if(acc>maxAcc){acc=maxAcc;}
		if(acc<-maxAcc){acc=-maxAcc;}


		currentVelocity=currentVelocity+acc*fdt;
		// Speed may not go negative, so the motor never turns backwards.
		if(currentVelocity<0){currentVelocity=0;}
		currentEnergy=0.5f*totalRotMI*currentVelocity*currentVelocity;
		
		// Radians per second to RPM; for example 209.4 rad/s gives 2000 internal, which becomes
		// 7000 RPM with the defaults.
		currentRPM1=30f*currentVelocity/Mathf.PI;
		currentRPM=currentRPM1*maxRPM/maxRPM1;
		
		
		if(debug==2){
			UnityEngine.Debug.Log ("SimMotor: updCtrls: thr=" + throtControl  + " pwr="+currentPowerWatts+
			                       " MI="+totalRotMI+
			                       " tq="+currentTorque +" p tq=" + totalAppliedTorque + " rpm="+currentRPM +
			                       " pwr="+totalAppliedTorque*currentRPM *745f / 5252f +
			                       " f pwr="+(currentTorque-totalAppliedTorque)*currentRPM *745f / 5252f +
			                       " eng J="+currentEnergy+ " r="+currentRPM/maxRPM);
		}
		


		currentRPM=checkInf(currentRPM);
		currentRPM=currentRPM*timeWorking;
	}
	
	//---------------------------------------
	private float[] readArray(ParamsRecord pr, string s){
		// Reads indexed values until the first index that returns P_ERR and returns that many; a
		// missing key, or no P_ERR within 100 indices, keeps the current curve.
		for (int cnt=0; cnt<100; cnt++) {
			var tmp=pr.getParamNum(s,cnt);
			if(tmp==ParamsRecord.P_ERR && cnt==0){return powerCurveWatts;}
			if(tmp==ParamsRecord.P_ERR && cnt>0){
				float[] arr=new float[cnt];
				for (int cnt1=0; cnt1 < cnt; cnt1++) {
					arr[cnt1]=pr.getParamNum(s,cnt1);
				}
				return arr;
			}
		}
		return powerCurveWatts;
	}
	
	//---------------------------------------
    public float getNumberOfDriveshafts(){
		return 1f;
	}
	//---------------------------------------
	public float getTorque(float shaftIdNumber){
		// Converts the 1-based shaft number to an index; out-of-range numbers return 0.
		int shaftId=(int)(shaftIdNumber-1);
		if (shaftId<0) {
			return 0;
		}
		if (shaftId>=shaftN) {
			return 0;
		}
		// A one-way shaft delivers no torque below 10% throttle fraction, measured after the idle
		// floor.
		if(oneWayBB[shaftId]==1 &&  (throtControl+1)*0.5f<0.1f){
			return 0;
		}

		return appliedT[shaftId];
	}

	//---------------------------------------
	public float getDrifeshaftRPM(float shaftIdNumber, float rMI, float appliedTorque, float fdt){
		
		int shaftId=(int)(shaftIdNumber-1);
		if (shaftId<0) {
			return 0;
		}
		if (shaftId>=shaftN) {
			return 0;
		}

		// Load torque is referred to the reference shaft through the gear ratio and inertia through
		// its square, both stored for the next FixedUpdate. A one-way shaft drops negative torque,
		// so the load cannot drive the motor.
		appliedT[shaftId]=appliedTorque*gearRatio[shaftId]/gearRatio[refShaft];
		if(oneWayBB[shaftId]==1){
			if(appliedTorque<0){
				appliedT[shaftId]=0;
			}
		}

		rotMI[shaftId]=rMI*gearRatio[shaftId]/gearRatio[refShaft]*gearRatio[shaftId]/gearRatio[refShaft];
		shaftRPM[shaftId]=currentRPM*gearRatio[shaftId];
		// For a one-way shaft, oneWayRPM follows the motor while the motor turns the shaft faster.
		// Otherwise the shaft coasts and slows by appliedTorque/rMI each step. The reported speed
		// is the faster of the motor-driven and coasting speeds.
		if(oneWayBB[shaftId]==1){
			if(appliedTorque>=0){
				if(oneWayRPM[shaftId]<shaftRPM[shaftId]){
					oneWayRPM[shaftId]=shaftRPM[shaftId];
					oneWayVelocity[shaftId]=oneWayRPM[shaftId]*Mathf.PI/30.0f;
				}else{
					float gacc=-appliedTorque/rMI;
					oneWayVelocity[shaftId]=oneWayVelocity[shaftId]+gacc*fdt;
					oneWayRPM[shaftId]=30*oneWayVelocity[shaftId]/Mathf.PI;
				}
			}else{
				 float gacc=-appliedTorque/rMI;
				 oneWayVelocity[shaftId]=oneWayVelocity[shaftId]+gacc*fdt;
				 oneWayRPM[shaftId]=30*oneWayVelocity[shaftId]/Mathf.PI;
			}
			if(oneWayRPM[shaftId]>shaftRPM[shaftId]){shaftRPM[shaftId]=oneWayRPM[shaftId];}
		}
		
		if(debug==1){
			Debug.Log (name+ " shaft="+shaftIdNumber+" rpm="+shaftRPM[shaftId]+
			           " ow rpm="+oneWayRPM[shaftId]+
			           " tq="+appliedTorque+ " pwr="+appliedTorque*shaftRPM[shaftId]*746f/5252 + " g/r="+gearRatio[shaftId]
			           );
		}
		return shaftRPM[shaftId];
	}
	
	//---------------------------------------
	public float getDrifeshaftRPM(float shaftIdNumber){
		int shaftId=(int)(shaftIdNumber-1);
		if (shaftId<0) {
			return 0;
		}
		if (shaftId>=shaftN) {
			return 0;
		}
		
		// Reads only the motor-driven speed; unlike the four-argument overload it records no load
		// and ignores one-way coasting.
		shaftRPM[shaftId]=currentRPM*gearRatio[shaftId];
		
		return shaftRPM[shaftId];
	}
	
	//---------------------------------------
	private float getPropValue(float f,float min, float max){
		// Maps f linearly from [min, max] onto [0, 1] with clamping; for example 1.0 in [0.95,
		// 1.05] gives 0.5.
		if(min>max){min=max;}
		if(f>max){f=max;}
		if(f<min){f=min;}
		return (f-min)/(max-min);
	}
	
	//---------------------------------------
	private static float computeMI(float k, float mass, float diam){
		// Diameter in inches becomes radius in metres and mass in pounds becomes kilograms before
		// k*m*r². For example, k 0.5, mass 1 and diameter 2 give about 1.46e-4.
		float p=diam*0.0254f;
		float r=p/2;
		return k*mass*0.45359f*r*r;
	}
	//---------------------------------------
	public static float checkInf(float u){
		// NaN becomes 0 and infinities become ±1000.
		float ret=u;
		if(ret!=ret){ret=0;}
		if(ret==Mathf.Infinity){ret=1000;}
		if(ret==Mathf.NegativeInfinity){ret=-1000;}
		return ret;
	}
	//---------------------------------------
	private float getMax(float[] f){
		// Returns -10000000 for an empty array.
		float max=-10000000;
		for (int cnt=0; cnt<f.Length; cnt++) {
			if(max<f[cnt]){
				max=f[cnt];
			}
		}
		return max;
	}
	
	//---------------------------------------
	private float getCurveValue1NL(float in1, float[] curve) {
		// Maps a 0..1 input onto the -1..1 range that getCurveValue2NL expects.
		float v=2*in1-1;
		return getCurveValue2NL(v, curve);
	}
	
	//---------------------------------------
	private float getCurveValue1(float in1, float[] curve) {
		float v=2*in1-1;
		return getCurveValue2(v, curve);
	}
	//---------------------------------------
	private float getCurveValue2(float in1, float[] curve) {
		// Same lookup as the NL version, with the result also clamped to [-1, 1].
		in1=getCurveValue2NL(in1,curve);
		
		if(in1>1){in1=1;}
		if(in1<-1){in1=-1;}
		
		return in1;
	}
	//---------------------------------------
	private float getCurveValue2NL(float in1, float[] curve) {
		if(in1>1){in1=1;}
		if(in1<-1){in1=-1;}
		
		if(curve==null){return in1;}
		int arrL=curve.Length;
		if(arrL==0){return in1;}
		if(arrL==1){in1=curve[0];return in1;}
		
		// The input is clamped to [-1, 1] and scaled to a fractional index, then linearly
		// interpolated. For a six-point curve, 0 gives index 2.5. A null or empty curve returns
		// the clamped input, and one entry is returned as a constant.
		float tmp=(in1+1)/2*(arrL-1);
		int flr=(int)System.Math.Floor(tmp);
		if(flr==arrL-1){
			in1=curve[arrL-1];
		}else{
			in1=curve[flr] + (curve[flr+1]-curve[flr]) * (tmp-flr);
		}
		
		return in1;
	}
}
