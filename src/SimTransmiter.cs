/*
 * Turns game-pad input into eight transmitter channels and a few on/off function channels for the
 * rest of the model. Start creates the GamePadControl and loads the curves and the per-channel
 * trim, expo and rate from pr, and FixedUpdate advances the pad each step. getUnscaledControlData
 * picks a stick layout by txmodel and shapes each stick with expo, trim and rate. For models 1 and
 * 2 it also runs the throttle stick through the throttle, pitch or tail-pitch curve chosen by the
 * hold and flight-mode switches. getControlData then scales channels 1, 2 and 4 by the current
 * skill level.
 */
using UnityEngine;
using System;

public class SimTransmiter  : SimPart{

	private GamePadControl gamePadCtrl;

	/// <summary>
	/// Only the value 1 selects the pad's Net inputs, which bypass trim, expo and rate; the initial
	/// 0 keeps the Direct inputs.
	/// </summary>
	private float useTrainingControls=0f;
	
	float trim1=0f;
	float trim2=0f;
	float trim3=0f;
	float trim4=0f;
	float trim5=0f;
	float trim6=0f;
	float trim7=0f;
	float trim8=0f;
	
	float expo1=0f;
	float expo2=0f;
	float expo3=0f;
	float expo4=0f;
	float expo5=0f;
	float expo6=0f;
	float expo7=0f;
	float expo8=0f;
	private Context ctx=null;



	/// <summary>
	/// Selects the channel layout in getUnscaledControlData. Only 0, 1 and 2 have stick mappings;
	/// any other value leaves just the function channels.
	/// </summary>
	private float txmodel = 2.0f;
	
	//Pitch-Curve or  Throttle-Curve
	private float[] pitchCurveNormal = {-1f,-0.5f,0,0.5f,1};
	private float[] pitchCurveIdleUp = {-1f,-0.5f,0,0.5f,1};
	private float[] pitchCurveThrottleHold = {-1f,-0.5f,0,0.5f,1};
	private float[] throttleCurveNormal = {-1f,-0.5f,0,0.5f,1};
	private float[] throttleCurveIdleUp = {-1f,-0.5f,0,0.5f,1};
	private float[] throttleCurveThrottleHold = {-1f,-0.5f,0,0.5f,1};
	/// <summary>
	/// Zero-filled, so the tail-pitch curves give 0 for every input unless parameters replace them.
	/// </summary>
	private float[] tailPitchCurveNormal = new float[5];
	private float[] tailPitchCurveIdleUp = new float[5];
	private float[] tailPitchCurveThrottleHold = new float[5];
	
	
	
	private float rate1 = 1.0f;
	private float rate2 = 1.0f;
	private float rate3 = 1.0f;
	private float rate4 = 1.0f;
	private float rate5 = 1.0f;
	private float rate6 = 1.0f;
	private float rate7 = 1.0f;
	private float rate8 = 1.0f;
	
	
	
	private float[] ch = new float[8];

	public SimTransmiter(string t, string n):
	base(t, n)
	{
	}

	public void Start (){
		base.Start();
		gamePadCtrl = new GamePadControl();

		pitchCurveNormal = readArray(pr, pitchCurveNormal, "pitchCurveNormal");
		pitchCurveIdleUp = readArray(pr, pitchCurveIdleUp, "pitchCurveIdleUp");
		pitchCurveThrottleHold = readArray(pr, pitchCurveThrottleHold, "pitchCurveThrottleHold");
		throttleCurveNormal = readArray(pr, throttleCurveNormal, "throttleCurveNormal");
		throttleCurveIdleUp = readArray(pr, throttleCurveIdleUp, "throttleCurveIdleUp");
		throttleCurveThrottleHold = readArray(pr, throttleCurveThrottleHold, "throttleCurveThrottleHold");
		tailPitchCurveNormal = readArray(pr, tailPitchCurveNormal, "tailPitchCurveNormal");
		tailPitchCurveIdleUp = readArray(pr, tailPitchCurveIdleUp, "tailPitchCurveIdleUp");
		tailPitchCurveThrottleHold = readArray(pr, tailPitchCurveThrottleHold, "tailPitchCurveThrottleHold");
		
		trim1 = pr.getParamNum(trim1,  "trim1");
		trim2 = pr.getParamNum(trim2,  "trim2");
		trim3 = pr.getParamNum(trim3,  "trim3");
		trim4 = pr.getParamNum(trim4,  "trim4");
		trim5 = pr.getParamNum(trim5,  "trim5");
		trim6 = pr.getParamNum(trim6,  "trim6");
		trim7 = pr.getParamNum(trim7,  "trim7");
		trim8 = pr.getParamNum(trim8,  "trim8");

		expo1 = pr.getParamNum(expo1,  "expo1");
		expo2 = pr.getParamNum(expo2,  "expo2");
		expo3 = pr.getParamNum(expo3,  "expo3");
		expo4 = pr.getParamNum(expo4,  "expo4");
		expo5 = pr.getParamNum(expo5,  "expo5");
		expo6 = pr.getParamNum(expo6,  "expo6");
		expo7 = pr.getParamNum(expo7,  "expo7");
		expo8 = pr.getParamNum(expo8,  "expo8");
		
		rate1 = pr.getParamNum(rate1,  "rate1");
		rate2 = pr.getParamNum(rate2,  "rate2");
		rate3 = pr.getParamNum(rate3,  "rate3");
		rate4 = pr.getParamNum(rate4,  "rate4");
		rate5 = pr.getParamNum(rate5,  "rate5");
		rate6 = pr.getParamNum(rate6,  "rate6");
		rate7 = pr.getParamNum(rate7,  "rate7");
		rate8 = pr.getParamNum(rate8,  "rate8");
		
		txmodel = pr.getParamNum(txmodel,  "txmodel");
	}
	
	public float getNumberOfChannels(){
		return 8f;
	}
	
	//expo +-1 is used to shape curvature: 0:none >0 exponential(smaller aroumd neutral) <0:log (larger around neutral)
	//
	public static float calcExpo(float expo, float value){ //-1 to 1
		// Works on the magnitude and restores the sign at the end. The magnitude is raised to the
		// power 1 - expo for positive expo and 1 / (1 + expo) otherwise, with expo capped at ±0.95
		// so the power stays between 0.05 and 20. Example: value 0.25 gives 0.25^0.5 = 0.5 with
		// expo 0.5 and 0.25^2 = 0.0625 with expo -0.5, and expo 0 returns 0.25 unchanged.
		float sign = 1f;
		if (value <0) {sign = -1f; value = -value;}
		float ret=0f;
		if (expo > 0){ 	//exponentila 
			if (expo >= 0.95f) {expo = 0.95f;}
			ret = (float) System.Math.Exp ((1 -expo)*System.Math.Log(value));
			// ret != ret is true only for NaN, in which case the input magnitude is used instead.
			if (ret != ret){ ret = value;}
			return ret * sign;
		} else { //log -1 < expo < 0
			if (expo < -0.95f) {expo = -0.95f;}
			ret = (float) System.Math.Exp (System.Math.Log (value) / (1 +expo));
			if (ret != ret){ ret = value;}
			return ret * sign;
		}
	}

	/// <summary>
	/// Applies expo, then adds trim, clamps to [-1, 1] and finally scales by a rate held in [0,
	/// 1.5], so results range from -1.5 to 1.5. Example: 0.5 with expo 0, trim 0.1 and rate 1.2
	/// gives 0.6, then 0.72.
	/// </summary>
	private float addTrimAndExpoAndRate(float value, float  trim, float expo, float rate ){
		value = calcExpo(expo, value);
		value+=trim;
		if(value> 1f) {value=1f;}
		if(value<-1f) {value=-1f;}
		if (rate>  1.5f) rate = 1.5f;
		if (rate<  0f)  rate = 0f;
		value *= rate;
		return value;
	}


	//
	//setters and getters
	//
	public void setTrim(int ch, float trim){
		// Channels are numbered 1 to 8; other numbers are ignored here, and the matching getters
		// return 0 for them.
		if (ch==1){trim1=trim;}
		if (ch==2){trim2=trim;}
		if (ch==3){trim3=trim;}
		if (ch==4){trim4=trim;}
		if (ch==5){trim5=trim;}
		if (ch==6){trim6=trim;}
		if (ch==7){trim7=trim;}
		if (ch==8){trim8=trim;}
	}
	public float getTrim(int ch){
		
		if (ch==1){return trim1;}
		if (ch==2){return trim2;}
		if (ch==3){return trim3;}
		if (ch==4){return trim4;}
		if (ch==5){return trim5;}
		if (ch==6){return trim6;}
		if (ch==7){return trim7;}
		if (ch==8){return trim8;}
		return 0f;
	}

	public void setExpo(int ch, float expo){
		if (ch==1){expo1=expo;}
		if (ch==2){expo2=expo;}
		if (ch==3){expo3=expo;}
		if (ch==4){expo4=expo;}
		if (ch==5){expo5=expo;}
		if (ch==6){expo6=expo;}
		if (ch==7){expo7=expo;}
		if (ch==8){expo8=expo;}
		
	}
	
	public float getExpo(int ch){
		if (ch==1){return expo1;}
		if (ch==2){return expo2;}
		if (ch==3){return expo3;}
		if (ch==4){return expo4;}
		if (ch==5){return expo5;}
		if (ch==6){return expo6;}
		if (ch==7){return expo7;}
		if (ch==8){return expo8;}
		return 0f;
	}
	
	public void setRate(int ch, float rate){
		if (ch==1){rate1=rate;}
		if (ch==2){rate2=rate;}
		if (ch==3){rate3=rate;}
		if (ch==4){rate4=rate;}
		if (ch==5){rate5=rate;}
		if (ch==6){rate6=rate;}
		if (ch==7){rate7=rate;}
		if (ch==8){rate8=rate;}
		
	}
	
	public float getRate(int ch){
		if (ch==1){return rate1;}
		if (ch==2){return rate2;}
		if (ch==3){return rate3;}
		if (ch==4){return rate4;}
		if (ch==5){return rate5;}
		if (ch==6){return rate6;}
		if (ch==7){return rate7;}
		if (ch==8){return rate8;}
		return 0f;
	}
	
	public  override void FixedUpdate (float fdt){
		gamePadCtrl.FixedUpdate(fdt);
	}
	

	public override float getControlData(float channel){
		
		float x =  getUnscaledControlData(channel); //-1 to 1;
		
		// The Context is looked up once and cached for later calls.
		if (ctx == null) ctx = Context.getContext();

		// Skill 1 and 2 damp channels 1, 2 and 4 to 33% and 66%, while skill 3 or any other value
		// leaves them at full travel. Example: a stick reading of 0.9 at skill 1 becomes 0.297.
		float scale=1;
			if ( ctx.curSkill == 1){ scale = 0.33f;} 
			if ( ctx.curSkill == 2){ scale = 0.66f;} 
			if ( ctx.curSkill == 3){  scale = 1.0f;} 

		if (channel == 1f){x *= scale;}
		if (channel == 2f){x *= scale;}
		if (channel == 4f){x *= scale;}
		
		return x;

	}

	public float getUnscaledControlData(float channel){

		// gamePadCtrl is created in Start, so calls before Start read 0 on every channel.
		if (gamePadCtrl == null) {return 0f;}

		float x=0f;

		// Model 0 maps the four sticks and the four switch rows straight to channels 1 to 8, with
		// no curves.
		if (txmodel == 0){
			if (channel == 1)  {return addTrimAndExpoAndRate (gamePadCtrl.aelStickDirect,  trim1, expo1, rate1);}
			if (channel == 2)  {return addTrimAndExpoAndRate (gamePadCtrl.elevStickDirect, trim2, expo2, rate2);}
			if (channel == 3)  {return addTrimAndExpoAndRate (gamePadCtrl.trotStickDirect,  trim3, expo3, rate3);}
			if (channel == 4)  {return addTrimAndExpoAndRate (gamePadCtrl.rudStickDirect,   trim4, expo4, rate4);}	
			if (channel == 5)  {return addTrimAndExpoAndRate (gamePadCtrl.holdOnRow,  trim5, expo5, rate5);}	
			if (channel == 6)  {return addTrimAndExpoAndRate (gamePadCtrl.holdOffRow, trim6, expo6, rate6);}	
			if (channel == 7)  {return addTrimAndExpoAndRate (gamePadCtrl.idleOnRow,  trim7, expo7, rate7);}	
			if (channel == 8)  {return addTrimAndExpoAndRate (gamePadCtrl.idleOffRow, trim8, expo8, rate8);}
		}
		// Model 1 mixes the throttle stick through the active curves: channel 3 gets the throttle
		// curve, channel 6 the pitch curve, and channel 4 adds the tail-pitch curve to the rudder
		// before shaping.
		if (txmodel == 1){
			if (channel == 1)  {
				if (useTrainingControls == 1f){ x = gamePadCtrl.aelStickNet; } else { x=gamePadCtrl.aelStickDirect; x = addTrimAndExpoAndRate (x, trim1, expo1, rate1); }
				return x;
			}

			if (channel == 2)  {
				if (useTrainingControls == 1f){ x = gamePadCtrl.elevStickNet; } else { x=gamePadCtrl.elevStickDirect; x = addTrimAndExpoAndRate (x, trim2, expo2, rate2); }
				return x;
			}

			if (channel == 3)  {
				if (useTrainingControls == 1f){ x = getCValue(gamePadCtrl.trotStickNet ,     0f); } 
				else { x= getCValue(gamePadCtrl.trotStickDirect ,   0f);  x = addTrimAndExpoAndRate (x, trim3, expo3, rate3); }
				return x;
			}

			if (channel == 4)  {
				if (useTrainingControls == 1f){ x = gamePadCtrl.rudStickNet +   getCValue(gamePadCtrl.trotStickNet,   2f); } 
				else { x= gamePadCtrl.rudStickDirect +   getCValue(gamePadCtrl.trotStickDirect,    2f);  x = addTrimAndExpoAndRate (x, trim4, expo4, rate4); }
				return x;
			}

			if (channel == 5)  {return addTrimAndExpoAndRate (gamePadCtrl.holdOnRow,  trim5, expo5, rate5);}	

			if (channel == 6)  {
				if (useTrainingControls == 1f){ x = getCValue(gamePadCtrl.trotStickNet ,    1f); } 
				else {x= getCValue(gamePadCtrl.trotStickDirect ,  1f);  x = addTrimAndExpoAndRate (x, trim6, expo6, rate6); }
				return x;
			}
			
			if (channel == 7)  {return addTrimAndExpoAndRate (gamePadCtrl.idleOnRow,  trim7, expo7, rate7);}	
			if (channel == 8)  {return addTrimAndExpoAndRate (gamePadCtrl.idleOffRow, trim8, expo8, rate8);}
		}
		// Model 2 uses a curve only for throttle on channel 3; the rudder is unmixed, and channel
		// 6 comes from the hold-off row.
		if (txmodel == 2){
			if (channel == 1)  {
				if (useTrainingControls == 1f){ x = gamePadCtrl.aelStickNet; } else { x=gamePadCtrl.aelStickDirect; x = addTrimAndExpoAndRate (x, trim1, expo1, rate1); }
           		return x;
			}
			
			if (channel == 2)  {
				if (useTrainingControls == 1f){ x = gamePadCtrl.elevStickNet; } else { x=gamePadCtrl.elevStickDirect; x = addTrimAndExpoAndRate (x, trim2, expo2, rate2); }
				return x;
			}
			
			if (channel == 3)  { 
				if (useTrainingControls == 1f){ x = getCValue(gamePadCtrl.trotStickNet ,     0f); } 
				else { x= getCValue(gamePadCtrl.trotStickDirect ,   0f); x = addTrimAndExpoAndRate (x, trim3, expo3, rate3); }
				return x;
			}
			
			if (channel == 4)  {
				if (useTrainingControls == 1f){ x = gamePadCtrl.rudStickNet; } else { x=gamePadCtrl.rudStickDirect; x = addTrimAndExpoAndRate (x, trim4, expo4, rate4); }
				return x;
			}
			
			if (channel == 5)  {return addTrimAndExpoAndRate (gamePadCtrl.holdOnRow,  trim5, expo5, rate5);}	
			
			if (channel == 6)  {return addTrimAndExpoAndRate (gamePadCtrl.holdOffRow, trim6, expo6, rate6);}	
			
			if (channel == 7)  {return addTrimAndExpoAndRate (gamePadCtrl.idleOnRow,  trim7, expo7, rate7);}	
			if (channel == 8)  {return addTrimAndExpoAndRate (gamePadCtrl.idleOffRow, trim8, expo8, rate8);}
		}
		



		//--------------------  functions
		
		if (channel  == 56f){
			// These function channels are checked after the layout blocks, so they answer for any
			// txmodel. Each returns a switch state or its complement, and any other unmatched
			// channel number gives 0.
			return gamePadCtrl.throttleHold; //no direct access, just on/off
		}
		if (channel  == 65f){
			return 1 - gamePadCtrl.throttleHold; //no direct access, just on/off
		}
		if (channel  == 78f){
			return gamePadCtrl.flightMode; //no direct access, just on/off
		}
		if (channel  == 87f){
			return -gamePadCtrl.flightMode + 1f; //no direct access, just on/off
		}
		return 0f;
	}


	/// <summary>
	/// Throttle hold takes precedence over flight mode, which takes precedence over the normal
	/// curves. curveType 0, 1 and 2 pick throttle, pitch and tail pitch, any other type returns 0,
	/// and the chosen curve's output is clamped to [-1, 1].
	/// </summary>
	private float getCValue(float in1, float curveType){ //returns Throttle/Pitch Curve/tailPitch vlaue based on in

		if (gamePadCtrl.throttleHold == 1){
			if (curveType == 0){	return getCurveValue2(in1, throttleCurveThrottleHold);
			}else if (curveType == 1){ return getCurveValue2(in1, pitchCurveThrottleHold);
			}else if (curveType == 2){ return getCurveValue2(in1, tailPitchCurveThrottleHold);
			}
		} else if (gamePadCtrl.flightMode == 1){
			if (curveType == 0){	return getCurveValue2(in1, throttleCurveIdleUp);
			}else if (curveType == 1){ return getCurveValue2(in1, pitchCurveIdleUp);
			}else if (curveType == 2){ return getCurveValue2(in1, tailPitchCurveIdleUp);
			}
		} else if (curveType == 0){	return getCurveValue2(in1, throttleCurveNormal);
		}else if (curveType == 1){ return getCurveValue2(in1, pitchCurveNormal);
		}else if (curveType == 2){ return getCurveValue2(in1, tailPitchCurveNormal);
		}
		return 0;
	}

	/// <summary>
	/// Maps a 0..1 input onto the -1..1 range the curve lookup expects, so 0.75 becomes 0.5.
	/// </summary>
	internal virtual float getCurveValue1NL(float @in,  float[] curve){
		return getCurveValue2NL((2f * @in - 1f), curve);
	}
	
	internal virtual float getCurveValue1(float @in, float[] curve)
	{
		return getCurveValue2((2f * @in - 1f), curve);
	}
	
	internal virtual float getCurveValue2(float @in, float[] curve)
	{
		// Same lookup as getCurveValue2NL, with the result also clamped to [-1, 1], because curve
		// points themselves are not limited.
		@in = getCurveValue2NL(@in, curve);
		if (@in > 1f)
		{
			@in = 1f;
		}
		if (@in < -1f)
		{
			@in =  -1f;
		}
		return @in;
	}
	
	internal virtual float getCurveValue2NL(float @in,  float[] curve)
	{
	
		// The input is clamped first, so out-of-range sticks read as the curve's end points.
		if (@in > 1f)
		{
			@in = 1f;
		}
		if (@in < -1f)
		{
			@in = -1f;
		}
	
		// A null or empty curve passes the clamped input through, and a single point makes the
		// curve constant.
		if (curve == null)
		{
			return @in;
		}
		var size = curve.Length;
		if (size == 0)
		{
			return @in;
		}
		else if (size == 1)
		{
			@in = curve[0];
		}
		else
		{
	
			// Spreads the input evenly over the curve points and interpolates linearly between
			// neighbours. Example with the five-point default: 0.3 gives f = 1.3 / 2 * 4 = 2.6, so
			// i = 2 and the result is 0 + (0.5 - 0) * 0.6 = 0.3.
			var f = (@in + 1f) / 2f * (size - 1);
			var i = (int) System.Math.Floor(f);
			// Only an input of exactly 1 reaches the last index, where there is no next point to
			// interpolate towards.
			if (i == (size - 1))
			{
				@in = curve[size - 1];
			}
			else
			{
				@in = curve[i] + (curve[i+1] - curve[ i])*(f-i);
			}
		}
		
		
		return @in;
		
	}

	private float[]  readArray(ParamsRecord pr, float [] fa,  string s){

		// Reads values for key s at index 0, 1 and so on until the first P_ERR, then builds an
		// array of that many entries, reading each value a second time. If index 0 is missing, or
		// none of the first 100 indices are, the default array fa is returned unchanged.
		for (int  i = 0; i <100; i++) {
			
			float val  =  pr.getParamNum(s, i);
			if (val == ParamsRecord.P_ERR && i == 0) return fa;
			if (val == ParamsRecord.P_ERR && i > 0){
				float[] a  = new float[i];
				
				for (int j = 0; j < i; j++ ) {
					a[j] = pr.getParamNum(s, j);
				}
				
				return a;
			}
		}
		return fa;
	}
	




}
