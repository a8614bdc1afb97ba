using System;

public class CVServo
{
	private const int NORMAL_3POLE = 1;
	private const int NORMAL_5POLE = 2;
	private const int NORMAL_CORELESS = 3;
	private const int DIGITAL_5POLE = 4;
	private const int DIGITAL_CORELESS = 5;
	private const int DIRECT_ULTRAFAST = 6;
	
	private float deadBand;
	private float servoSpeed = 0.2f;
	private int servoType;
	private float servoStartValue;

	/**
	 * Dynamics of servo
	 */
	private float curSpeed;
	private float curPos;
	
	
	private float tCurrent;
	private float tDist;
	private float tAcc;
	
	public CVServo()
	{
		setServoType(NORMAL_CORELESS);
		setServoSpeed(0.17f);
	}

	public void setServoSpeed(float t)
	{
		this.servoSpeed = t;
	}

	/**
	 * Setter for position.
	 *
	 * @param t the value to set.
	 */
	
	public void setPosition(float t)
	{
		curPos = t;
	}

	public float getServoType()
	{
		return servoType;
	}

	public void setServoType(int type)
	{
		this.servoType = type;
	}


	/**
	 * Getter for the actuator position.
	 *
	 * @param stickPos the stick position in "target" position space.
	 */
	public float getPosition(float stickPos, float dt)
	{
		
		if (servoType == DIRECT_ULTRAFAST)
		{
			curPos = stickPos;
			if(curPos > 1) curPos = 1;
			if(curPos < -1) curPos = -1;
			return curPos;
		}
		
		//if dt == 0 return previous position without computation
		if (dt == 0.0f) return curPos;
		
		float dir = 1.0f;
		
		if (curPos > stickPos) dir = -1;
		
		if (Math.Abs(curPos-stickPos) < dt/servoSpeed)
		{
			//sim inertial damping, a step no longer than the distance left
			dir = dir * Math.Min(10.0f, servoSpeed/dt) * Math.Abs(curPos-stickPos);
		}
		
		curPos = curPos + dir * dt/servoSpeed;
		
		
		
		if (curPos > 1.0f) curPos = 1.0f;
		if (curPos < -1.0f) curPos = -1.0f;
		return curPos;
	}
	
	public void reset()
	{
		curSpeed = 0.0f;
		curPos = 0.0f;
	}
}
