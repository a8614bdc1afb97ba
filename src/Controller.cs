/*
 * Holds ten shared input channels and turns them into axis values in -1..1 for callers such as
 * AutoPilot. Start registers this component as ctx.ctl, fills the static ch array with -1, and
 * sets up the LStick and RStick joysticks for the stick layout in ctx.controlMode. Update forces
 * ctrlMode 2 while a game control source is set, and switches to mode 3 if a MOGA controller is
 * seen in the first 60 frames. getAxis picks a source array by ctrlMode, remaps the requested
 * index by layout, clamps, and applies calcExpo to every index except throttle (3). LockThrottle
 * can pin index 3 to a fixed value.
 */
using UnityEngine;
using System;


	

public class Controller : MonoBehaviour {

	private Context ctx;
	private Joystick jsL;
	private Joystick jsR;
	/// <summary>
	/// Used as the throttle stick's centerY in every layout.
	/// </summary>
	private bool thrCenter = false;

	/// <summary>
	/// Selects the source in getAxis: 0 reads ch1, 1 reads ch2, 2 reads ch, and 3 reads the sum of
	/// all three.
	/// </summary>
	public float ctrlMode = 2.0f;
	public float mogaConnected = 0.0f;

	/// <summary>
	/// Starting Y of the throttle stick. It is -1 by default and 0 once a MOGA controller is
	/// detected.
	/// </summary>
	private float thrStartVal = -1.0f;
	private int frameCount = 0;

	public float expo = -0.25f;  //[-1..0..0.95]

	/// <summary>
	/// -999 is the sentinel for nothing saved.
	/// </summary>
	private float ctrlModeSaved = -999f;
    private float lockThrVal = -1.0f;
    private float lockThrFlag = 0.0f;

	/// <summary>
	/// The arrays have chNum+1 slots so channels 1..10 index directly and slot 0 goes unused. Being
	/// static, they are shared by every instance.
	/// </summary>
	static int chNum = 10;
	public static float[] ch = new float[chNum+1];
	public static float[] ch1 = new float[chNum+1];
	public static float[] ch2 = new float[chNum+1];
	                
	// Use this for initialization
//------------------------------------------
	void Start () {
	
		ctx = Context.getContext();
		if(ctx == null){
			return; }

		ctrlMode = 2.0f;

		//if desktop - keyboard
		if(Application.platform == RuntimePlatform.OSXEditor
		   || Application.platform == RuntimePlatform.WindowsEditor){
			ctrlMode = 0.0f;
		}

		thrStartVal = -1.0f;
	    mogaConnected = 0.0f;
		// Any exception from registration is ignored. getAxis guards its MOGA reads the same way.
		try{
           MogaInput.RegisterInputAxis("Rudder",   (int)MogaJoystickAxis.X);
           MogaInput.RegisterInputAxis("Throttle", (int)MogaJoystickAxis.Y);

           MogaInput.RegisterInputAxis("Aileron",  (int)MogaJoystickAxis.Z);
           MogaInput.RegisterInputAxis("Elevator", (int)MogaJoystickAxis.RZ);
		} catch(Exception ex){
		}

		// Until this runs, ctx.ctl is null and AutoPilot returns early.
		ctx.ctl = this;

		// Replaces ch with a fresh array, so every channel reads -1 until setAxis writes it.
		ch = new float[chNum+1];
		for(int i=0; i < chNum+1; i++){
		   ch[i] = -1.0f;
		}
		GameObject gj;
		// LStick and RStick must exist in the scene, since GameObject.Find returns null for a
		// missing name.
		gj = GameObject.Find("LStick");
		jsL = gj.GetComponent<Joystick>();

	    gj = GameObject.Find("RStick");
	    jsR = gj.GetComponent<Joystick>();

		// Locks are cleared first because only boat/car modes 5 and 6 set them, and nothing else
		// resets them.
		jsL.lockX=false;
		jsL.lockY=false;	
		jsR.lockX=false;
		jsR.lockY=false;

	    setJoystickParams();
	    
	    jsR.InitJoystick();
	    jsL.InitJoystick();
	}
//------------------------------------------
	private void setJoystickParams()
	{
	   // Layouts 1 and 3 put the throttle on the right stick, and layouts 2 and 4 on the left.
	   // `jsL && jsR` uses Unity's object truth test, which is false for null or destroyed
	   // objects.
	   if(ctx.controlMode == 1) {
			if(jsL && jsR) {
       		    jsL.centerX = true;
	       		jsL.centerY = true;
		      	jsR.centerX = true;
		      	jsR.centerY = thrCenter;
		      	jsL.startY = 0;
		      	jsR.startY = thrStartVal;
			}
		}
		if(ctx.controlMode == 2) {
			if(jsL && jsR) {
		   		jsL.centerX = true;
   				jsL.centerY = thrCenter;
   				jsR.centerX = true;
		   		jsR.centerY = true;
		   		jsL.startY = thrStartVal;
		   		jsR.startY = 0;
   	        }
		}
	  	if(ctx.controlMode == 3) {
			if(jsL && jsR) {
       		    jsL.centerX = true;
	       		jsL.centerY = true;
		      	jsR.centerX = true;
		      	jsR.centerY = thrCenter;
		      	jsL.startY = 0;
		      	jsR.startY = thrStartVal;
			}
		}
		if(ctx.controlMode == 4) {
			if(jsL && jsR) {
		   		jsL.centerX = true;
   				jsL.centerY = thrCenter;
   				jsR.centerX = true;
		   		jsR.centerY = true;
		   		jsL.startY = thrStartVal;
		   		jsR.startY = 0;
   	        }
		}
		
		// Outside demo mode, boat and car settings override the layout and lock one axis per
		// stick: 5 locks left Y and right X, and 6 locks left X and right Y.
		if(ctx.demoMode == 0) {
	    	if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
	    		if(ctx.controlModeBoat == 5) {
					if(jsL && jsR) {
       		   		    jsL.centerX = true;
	       			    jsL.centerY = true;
           			    jsL.lockY = true;
			          	jsR.centerX = true;
			          	jsR.lockX = true;
			          	jsR.centerY = thrCenter;
			          	jsL.startY = 0;
			          	jsR.startY = thrStartVal;
					}
				}
				if(ctx.controlModeBoat == 6) {
					if(jsL && jsR) {
   			    	    jsL.centerX = true;
			    	    jsL.lockX = true;		    
   				        jsL.centerY = thrCenter;
	   			        jsR.centerX = true;
		   			    jsR.centerY = true;
	   		        	jsR.lockY = true;
		   		        jsL.startY = thrStartVal;
		   		        jsR.startY = 0;
			        }
				}
	   		}
		}
		
	}
	
	
//------------------------------------------
	void Update()
	{
		frameCount++;
		     
		//if game mode override flight control mode -> due to docking at carrier
		if(ctx.getGX().getControlSource() != 0){
		   // The sentinel check saves the user's mode only once, so later frames don't overwrite
		   // it with the forced 2.
		   if(ctrlModeSaved == -999f) ctrlModeSaved = ctrlMode;
		   ctrlMode = 2.0f;
		}else{
		   if(ctrlModeSaved != -999f){
		     ctrlMode = ctrlModeSaved;
		     ctrlModeSaved = -999f;
		   }
		}
		  
		// In the editor this runs every frame and wins over both the forced mode and the restore.
		if(Application.platform == RuntimePlatform.OSXEditor
		   || Application.platform == RuntimePlatform.WindowsEditor){
			ctrlMode = 0.0f;
		}

        // Detection runs only during the first 60 frames, and setting mogaConnected to 2 keeps it
        // from running again. The mode 3 set here is still overridden next frame by the checks
        // above.
        if(mogaConnected == 0.0f && frameCount < 60
           && MogaInput.GetControllerState () == ControllerState.Connected){
			//success

			ctrlMode = 3.0f;
			thrStartVal = 0.0f;

			setJoystickParams();
			
 		    jsR.InitJoystick();
	        jsL.InitJoystick();

			mogaConnected = 2.0f;
			if(Context.debugFlag) Debug.Log("Controller: Start: MOGA Controller detected, ctrlMode=" + ctrlMode);
		}
    }
   
//------------------------------------------

	public float getAxisOld(int ind)
    {
    	// getAxis has already applied calcExpo for indices other than 3, so those values get the
    	// curve a second time here.
    	float v = getAxis(ind);
    	
    	if(ind == 3){
    		return v;
    	}
    
    	v = calcExpo(expo, v);
    	
    	return v;
    
    }
//-------------------------------------------- 
	public float getAxis(int ind)
    {
       // Indices outside 1..chNum read as 0.
       if(ind < 1){ return 0; }
       if(ind > chNum){ return 0; }

       // ch1 is refreshed on every call whatever ind is. Channels 6 and 7 are pinned to -1, and
       // the unwritten channels keep their static default of 0.
       ch1[1] = Input.GetAxis("Aileron");
       ch1[2] = Input.GetAxis("Elevator");
       ch1[3] = Input.GetAxis("Throttle");
       ch1[4] = Input.GetAxis("Rudder");
       ch1[6] = -1.0f;
       ch1[7] = -1.0f;
       
       try{
 	     if(mogaConnected == 2.0f){
             ch1[1] = MogaInput.GetAxis("Aileron");
    	     // MOGA elevator and throttle are sign-inverted relative to the Input axes.
    	     ch1[2] = -MogaInput.GetAxis("Elevator");
       	     ch1[3] = -MogaInput.GetAxis("Throttle");
             ch1[4] = MogaInput.GetAxis("Rudder");
		 }
 	   } catch(Exception ex){
		}

       if(mogaConnected == 0.0f){
           float a1 = 1.0f / 0.41f;
           float a2 = 1.0f / 0.37f;
           float a3 = 1.0f / 0.42f;
           float a4 = 1.0f / 0.40f;
           float a5 = 1.0f / 0.38f;
           float a6 = 1.0f / 0.36f;
           float a7 = 1.0f / 0.58f;
           float a8 = 1.0f / 0.64f;

           // Positive and negative readings are scaled by separate factors. For example, aileron
           // +0.41 becomes 1.0 and -0.37 becomes -1.0, and anything larger is clamped later.
           if(ch1[1] > 0.0){ ch1[1] = ch1[1] * a1; }else{ ch1[1] = ch1[1] * a2; }
           if(ch1[2] > 0.0){ ch1[2] = ch1[2] * a3; }else{ ch1[2] = ch1[2] * a4; }
           if(ch1[3] > 0.0){ ch1[3] = ch1[3] * a7; }else{ ch1[3] = ch1[3] * a8; }
           if(ch1[4] > 0.0){ ch1[4] = ch1[4] * a5; }else{ ch1[4] = ch1[4] * a6; }
       }
       //-------------------------------------------     
       
       ch2[1] = Input.GetAxis("Aileron1");
       ch2[2] = Input.GetAxis("Elevator1");
       ch2[3] = Input.GetAxis("Throttle1");
       ch2[4] = Input.GetAxis("Rudder1");
       ch2[6] = -1.0f;
       ch2[7] = -1.0f;

       
       // This zeroes only ch1, so ch and ch2 still carry those channels in modes 1–3.
       if(ctx.demoMode == 0) {
	       if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
		      if(ctx.controlModeBoat == 5) {
          	     ch1[1] = 0;      //aileron
		         ch1[3] = 0;      //throttle
		      }
		      if(ctx.controlModeBoat == 6) {
          	     ch1[2] = 0;      //elevator
		         ch1[4] = 0;      //rudder
		      }
	       }
       }
       
       float v = 0.0f;
       int ind1 = 0;

       // ind1 defaults to ind, so channels 5..10 pass through unchanged in every layout.
       ind1 = ind;
       // Layout 1 swaps 2 and 3, layout 2 is identity, layout 3 swaps 1↔4 and 2↔3, and layout 4
       // swaps 1↔4. Each branch also reapplies that layout's joystick settings on every call,
       // without the locks.
       if(ctx.controlMode == 1){
         if(ind == 1){ ind1 = 1; } //AIL
         if(ind == 2){ ind1 = 3; } //THR
         if(ind == 3){ ind1 = 2; } //ELE
         if(ind == 4){ ind1 = 4; } //RUD

		 if(jsL && jsR) {
       		jsL.centerX = true;
	       	jsL.centerY = true;
		   	jsR.centerX = true;
		   	jsR.centerY = thrCenter;

		   	jsL.startY = 0;
		   	jsR.startY = thrStartVal;
		 }
       }
       if(ctx.controlMode == 2){
         if(ind == 1){ ind1 = 1; } //AIL
         if(ind == 2){ ind1 = 2; } //ELE
         if(ind == 3){ ind1 = 3; } //THR
         if(ind == 4){ ind1 = 4; } //RUD

		 if(jsL && jsR) {
		   jsL.centerX = true;
		   jsL.centerY = thrCenter;
		   jsR.centerX = true;
		   jsR.centerY = true;
		   jsL.startY = thrStartVal;
		   jsR.startY = 0;
		}
       }
       
       if(ctx.controlMode == 3){
         if(ind == 1){ ind1 = 4; } //RUD
         if(ind == 2){ ind1 = 3; } //THR
         if(ind == 3){ ind1 = 2; } //ELE
         if(ind == 4){ ind1 = 1; } //AIL

		 if(jsL && jsR) {
       		jsL.centerX = true;
	       	jsL.centerY = true;
		   	jsR.centerX = true;
		   	jsR.centerY = thrCenter;

		   	jsL.startY = 0;
		   	jsR.startY = thrStartVal;
		 }
       }
       if(ctx.controlMode == 4){
         if(ind == 1){ ind1 = 4; } //RUD
         if(ind == 2){ ind1 = 2; } //ELE
         if(ind == 3){ ind1 = 3; } //THR
         if(ind == 4){ ind1 = 1; } //AIL

		 if(jsL && jsR) {
		   jsL.centerX = true;
		   jsL.centerY = thrCenter;
		   jsR.centerX = true;
		   jsR.centerY = true;
		   jsL.startY = thrStartVal;
		   jsR.startY = 0;
		 }
       }

	   // Boat/car 5 overrides the layout with layout 1's map, and 6 with layout 4's map.
	   if(ctx.demoMode == 0) {
	      if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
		      if(ctx.controlModeBoat == 5) {
		         if(ind == 1){ ind1 = 1; } //AIL
		         if(ind == 2){ ind1 = 3; } //THR
		         if(ind == 3){ ind1 = 2; } //ELE
		         if(ind == 4){ ind1 = 4; } //RUD
		         
   			 if(jsL && jsR) {
		       		jsL.centerX = true;
			       	jsL.centerY = true;
				   	jsR.centerX = true;
				   	jsR.centerY = thrCenter;

				   	jsL.startY = 0;
				   	jsR.startY = thrStartVal;
				 }
		      }
	      }
	   }

	   if(ctx.demoMode == 0) {
	      if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
		      if(ctx.controlModeBoat == 6) {
		         if(ind == 1){ ind1 = 4; } //RUD
		         if(ind == 2){ ind1 = 2; } //ELE
		         if(ind == 3){ ind1 = 3; } //THR
		         if(ind == 4){ ind1 = 1; } //AIL
		         
   			 if(jsL && jsR) {
   			       jsL.centerX = true;
				   jsL.centerY = thrCenter;
				   jsR.centerX = true;
				   jsR.centerY = true;
				   jsL.startY = thrStartVal;
				   jsR.startY = 0;
				}
		      }
	      }
	   }

       if(ctrlMode == 0.0f){
	      v = ch1[ind1];
       }       
       if(ctrlMode == 1.0f){
	      v = ch2[ind1];
       }       
       if(ctrlMode == 2.0f){
	      v = ch[ind1];
       }
       // For example, ch[3] still at its initial -1 plus ch1[3] 0.5 plus ch2[3] 0 gives -0.5. Any
       // other ctrlMode value leaves v at 0.
       if(ctrlMode == 3.0f){
	      v = ch[ind1] + ch1[ind1] + ch2[ind1];
       }
       if(v > 1.0f){ v = 1.0f; }
       if(v < -1.0f){ v = -1.0f; }
    
       // The lock is keyed on the requested index, not the remapped one, and returns lockThrVal
       // without clamping.
       if(lockThrFlag == 1.0 && ind == 3){ return lockThrVal; }
 
       if(ind == 3){ return v; } 
      
	   v = calcExpo(expo, v);
       
       return v;
    }
//------------------------------------------
	 public void LockThrottle(float thrVal, float thrFlag)
	 {
	   lockThrVal = thrVal;
	   lockThrFlag = thrFlag;
	 }
//------------------------------------------
	 public bool isLocked()
	 {
	    if(lockThrFlag == 1.0){
	       return true;
	    }
	    return false;
	 }
//------------------------------------------
    public static float calcExpo(float expo, float value){

	    //as in betaflight
		float sign = 1.0f;
		// The curve is applied to the magnitude and the sign is restored on return, so it is
		// symmetric around 0.
		if(value < 0){ sign = -1.0f; value = -value; }

    	double calc;
		
		if(expo > 0.0f){
		    if(expo >= 0.95f){ expo = 0.95f; }

		   // This computes value^(1-expo). Expo is capped at 0.95, so the exponent lies in
		   // 0.05..1, and 0.25 with expo 0.5 gives 0.5. A value of 0 gives Exp(-∞) = 0.
		   calc = Math.Exp((1-expo) * Math.Log(value));
		   if(calc != calc ) calc = value; //NaN check
		  
		   return ((float) calc) * sign;							
		}else{		  

			if(expo < -0.95f){ expo = -0.95f; }
		   // This computes value^(1/(1+expo)). With expo 0 it is the identity, and with the
		   // default -0.25 it is value^1.333, so 0.5 gives about 0.397. Expo is floored at -0.95,
		   // giving an exponent of at most 20.
		   calc = Math.Exp(Math.Log(value) / (1 + expo));
		   if(calc != calc ) calc = value; //NaN check

		   return ((float) calc) * sign;							
		}
	}
//------------------------------------------
 	public void setAxis(int i, float f)
 	{   
         // The value is clamped before the index check. Out-of-range indices are ignored.
         if(f > 1.0f){ f = 1.0f; }
         if(f < -1.0f){ f = -1.0f; }

         if(i < 1) return;
         if(i > chNum) return;

         ch[i] = f;
 	}
//------------------------------------------
 	public void addAxis(int i, float f)
 	{
         if(f > 1.0f){ f = 1.0f; }
         if(f < -1.0f){ f = -1.0f; }

         
         if(i < 1) return;
         if(i > chNum) return;

         // Only the increment is clamped, so ch can move past ±1. For example, 0.8 + 0.5 stores
         // 1.3, which getAxis clamps to 1 on read.
         ch[i] = ch[i] + f;
	}

}
