/*
 * A discrete PID controller with a clamped integral and a derivative taken on the measured
 * position rather than on the error. Both update methods share one integral and derivative state,
 * and reset clears both.
 */
using UnityEngine;


public class PIDController {

	public float iMax = 1.0f;
	public float iMin = -1.0f;
	
	public float iGain = 0.01f;
	public float pGain = 0.5f;
	public float dGain = 0.2f;
	
	float dState;
	float iState;
	
	
	public PIDController () {
	}
	
	public void reset(){
		dState = 0;//d componet state
		iState = 0;//i componet state
	}

	/// <summary>
	/// Each call adds the raw error to the integral, clamped to the range iMin to iMax, with no
	/// time step. So the result depends on how often it is called.
	/// </summary>
	public float updatePID(float error, float position)
	{
		float pTerm, dTerm, iTerm;
		
		float value = 0;
		
		pTerm = pGain * error; // calculate the proportional term
		
		// calculate the integral state with appropriate limiting
		iState += error;
		if (iState > iMax) iState = iMax;
		else if (iState < iMin) iState = iMin;

		iTerm = iGain * iState; // calculate the integral term
		
		// dState starts at 0, so the first call after reset gives a derivative of dGain times
		// position. With position 2 and dGain 0.2, that subtracts 0.4.
		dTerm = dGain * (position - dState);
		dState = position;

		value = pTerm + iTerm - dTerm;
		
		return value;
		
	}


	/// <summary>
	/// Same as updatePID, but the output is clamped to the range -1 to 1.
	/// </summary>
	public float updatePID1(float error, float position)
	{
		float pTerm, dTerm, iTerm;
		
		float value = 0;
		
		pTerm = pGain * error; // calculate the proportional term
		
		// calculate the integral state with appropriate limiting
		iState += error;
		if (iState > iMax) iState = iMax;
		else if (iState < iMin) iState = iMin;
		
		iTerm = iGain * iState; // calculate the integral term
		
		dTerm = dGain * (position - dState);
		dState = position;
		
		value = pTerm + iTerm - dTerm;
		
		if(value > 1)value = 1;
		if(value < -1)value = -1;
		return value;
		
	}
}
