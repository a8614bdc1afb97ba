using System;
using UnityEngine;

public class AxisGyro
{
	private float debug;
	private string name=string.Empty;

	private float controlSignal;
	private float rotDistance;
	private float fbRotDistance; // f=fb
	private PIDController ratePID;
	private PIDController hhPID;
	private PIDController controlPID;

	private float controlVal;
	private float hhVal;
	private float rateVal;

	public AxisGyro(string n)
	{
		name=n;
	}

	public void reset()
	{
		rotDistance		=0;
		fbRotDistance	=0;
		controlSignal	=0;
	}

	public float updateFlyBarAxis(float dt, float rxControl, float rotXSpeedSecRad, 
								  float maxPaddleAngle, float maxFlyBarAngle,
								  float massCoef)
	{
		rotDistance=rotDistance+rotXSpeedSecRad*dt;

		rxControl=rxControl*maxPaddleAngle;
		fbRotDistance=fbRotDistance+(rotDistance+rxControl-fbRotDistance)*dt/massCoef;

		if (fbRotDistance>rotDistance+maxFlyBarAngle)  fbRotDistance=rotDistance+maxFlyBarAngle;
		if (fbRotDistance<rotDistance-maxFlyBarAngle)  fbRotDistance=rotDistance-maxFlyBarAngle;

		controlSignal=(rotDistance-fbRotDistance)/maxFlyBarAngle;

		if (controlSignal>1)  controlSignal=1;
		if (controlSignal<-1) controlSignal=-1;

		return controlSignal;
	}

	public float updateGyroAxis(float version, float dt, float xControl, float rotXSpeedSecRad, 
								 float minSpeedSecRad, float maxSpeedSecRad, 
								 float hhMaxSpeedSec, float xAngleMax, 
								 float controlGain, float rateGain, float hhGain, 
								 float enableControlMix, float enableHeadingHoldMix)
	{
		if (version==1)
		return updateGyroAxisV1(dt,xControl,rotXSpeedSecRad,minSpeedSecRad,maxSpeedSecRad, 
		                      hhMaxSpeedSec,xAngleMax,
		                      controlGain,rateGain,hhGain,
		                      enableControlMix,enableHeadingHoldMix);

		if (version==2)
		return updateGyroAxisV2(dt,xControl,rotXSpeedSecRad,minSpeedSecRad,maxSpeedSecRad, 
		                        hhMaxSpeedSec,xAngleMax,
		                        controlGain,rateGain,hhGain,
		                        enableControlMix,enableHeadingHoldMix);
		return 0;
	}

	//---------------------------------------------------------
	//					A Gyro Stabilization System 
	//
	//	Input	: xControl									pilot input from stick (-1...+1)
	//		
	//			  rotXSpeedSecRad							heli axis x (phi) rotation speed (in sec) -pi... pi
	//			  dt										time interval from previous step (sec)
	//			  minSpeedSecRad, maxSpeedsecRad			threshold for minimal and maximal x rotation speed.
	//			  												if heli rotation is more than maxSpeed then maxSpeed will be used.
	//															if hel rotation is less than minSpeed then minSpeed will be used.
	//			  xDegreesMax								maximum x rotation distance from stick central position (in degrees).
	//															this input reflects the stick sensitivity. Can be 30..60 deg.
	//															this is how much bar flies we will have. The higher this value the more control sensitivity.
	//			  gain										final control gain sensitivity (0...1.3)
	//			  controlMix								percentage of stick input to be included in control output.
	//															This value in 0 to 1
	//			  hhMix										percentage of stabilazation gain to be included in control output.
	//															This value in 0 to 1								
	//
	//	Output	:  ctrlJSystem (-1 .. +1)					control signal output values.  -1 = full control lef
	//															not bounded in between. Can be more than those numbers.
	//															Value of +1 means pilot wants to pass 
	//															fully right starting from current flybar orientation
	//															Value of -1 means pilot wonats to pass
	//															fully left starting from current flybar orientation.
	//			note:	ctrlJSystem should go to swash - threshold stick. This controls heli main rotor
	//					cyclic stick (angle of the rotor.)
	//			
	//	
	//--------------------------------------------------------------
	public float updateGyroAxisV1(float dt, float xControl, float rotXSpeedSecRad, 
								 float minSpeedSecRad, float maxSpeedSecRad, 
								 float hhMaxSpeedSec, float xAngleMax, 
								 float controlGain, float rateGain, float hhGain, 
								 float enableControlMix, float enableHeadingHoldMix)
	{
		if (rotXSpeedSecRad>maxSpeedSecRad) 	  rotXSpeedSecRad=maxSpeedSecRad;
		if (rotXSpeedSecRad<-maxSpeedSecRad) 	  rotXSpeedSecRad=-maxSpeedSecRad;
		if (System.Math.Abs(rotXSpeedSecRad)<minSpeedSecRad) rotXSpeedSecRad=0;				
		
		rotDistance=rotDistance+rotXSpeedSecRad*dt;

		fbRotDistance=fbRotDistance+xControl*dt*hhMaxSpeedSec*1;
		if (fbRotDistance>rotDistance+xAngleMax)  fbRotDistance=rotDistance+xAngleMax;
		if (fbRotDistance<rotDistance-xAngleMax)  fbRotDistance=rotDistance-xAngleMax;		
		float fbSignal=(fbRotDistance-rotDistance)/xAngleMax;
		float controlMix=1-System.Math.Abs(xControl);
		float hhMix=1-System.Math.Abs(fbSignal);
		if (hhGain==0) hhMix=1;		
		if (enableControlMix==0) controlMix=1;
		if (enableHeadingHoldMix==0) hhMix=1;
		
		rateGain=controlMix*hhMix*rateGain;
		
		controlSignal=xControl*controlGain*0.33f+fbSignal*hhGain*0.33f
			-rotXSpeedSecRad/(2*3.14f)*rateGain*0.33f;

		if (controlSignal>1) controlSignal=1;
		if (controlSignal<-1) controlSignal=-1;
		
		return controlSignal;
	}

	public float updateGyroAxisV2(float dt, float xControl, float rotXSpeedSecRad, 
								  float minSpeedSecRad, float maxSpeedSecRad, 
								  float hhMaxSpeedSec, float xAngleMax, 
								  float controlGain, float rateGain, float hhGain, 
								  float enableControlMix, float enableHeadingHoldMix)
	{
		if (ratePID==null) {ratePID=new PIDController(); rateVal=0;}
		if (hhPID==null) {hhPID=new PIDController(); hhVal=0;}
		if (controlPID==null) {controlPID=new PIDController(); controlVal=0;}
		
		if (rotXSpeedSecRad>maxSpeedSecRad) 	  rotXSpeedSecRad=maxSpeedSecRad;
		if (rotXSpeedSecRad<-maxSpeedSecRad) 	  rotXSpeedSecRad=-maxSpeedSecRad;
		if (System.Math.Abs(rotXSpeedSecRad)<minSpeedSecRad) rotXSpeedSecRad=0;				
		
		rotDistance=rotDistance+rotXSpeedSecRad*dt;

		fbRotDistance=fbRotDistance+xControl*dt*hhMaxSpeedSec*1;
		if (fbRotDistance>rotDistance+xAngleMax)  fbRotDistance=rotDistance+xAngleMax;
		if (fbRotDistance<rotDistance-xAngleMax)  fbRotDistance=rotDistance-xAngleMax;		
		float fbSignal=(fbRotDistance-rotDistance)/xAngleMax;
		float controlMix=1-System.Math.Abs(xControl);
		float hhMix=1-System.Math.Abs(xControl);
		
		if (enableControlMix==0) controlMix=1;
		if (enableHeadingHoldMix==0) hhMix=1;
		
		rateGain=controlMix*rateGain;
		hhGain*=hhMix;
		
		hhPID.pGain=hhGain;
		hhPID.iGain=0;
		hhPID.dGain=hhGain;

		hhVal=hhPID.updatePID(fbSignal,rotDistance);
		
		ratePID.pGain=rateGain;
		ratePID.iGain=0;
		ratePID.dGain=0;

		rateVal=ratePID.updatePID(xControl-rotXSpeedSecRad/hhMaxSpeedSec,xControl*1);

		controlVal=xControl;
		
		//--------------------------------------------

		controlSignal=controlVal*controlGain*1
			+hhVal*hhGain*1
				+rateVal*rateGain*1;
		
		if (controlSignal>1) controlSignal=1;
		if (controlSignal<-1) controlSignal=-1;
		
		return controlSignal;
	}

	public float getControlSignal()
	{
		return controlSignal;
	}
}
