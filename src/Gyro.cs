using UnityEngine;

/**
 * Pitch, roll, and yaw gyro simulation
 * Supports rate and heading hold modes.
 */
public class Gyro
{
	
	private float curPos;
	private float targetPos;
	private float dir;
	private float t1;		
	private float t2;
	private float PI = 3.1415927f;
	private float gain = 2.0f;
	private float maxRotRate = 12.566371f;
	private float oldRot = -999;
	

	public Gyro()
	{}

	public void reset()
	{
		curPos = 0.0f;
		targetPos = 0.0f;
	}

	public void setGain(float g)
	{
		gain = g;
	}

	public float getGain(){return gain;}
	
	private void setMaxRotRate(float r)
	{
		maxRotRate = r;
	}
	
	private float getMaxRotRate()
	{
		return maxRotRate;
	}

	public float getHHPosition(float stickPos, float curRot, float dt)
	{
		curPos  = curPos + curRot;
		targetPos = targetPos + stickPos * maxRotRate * dt;
		
		//calc the diff between the 2 factors
		if (curPos < targetPos) {t1 = targetPos-curPos; dir = 1.0f;}
		else {t1 = curPos-targetPos; dir = -1.0f;}
		
		//convert to revolutions
		t1 = t1/(2*PI);
		
		//multiply by the gain. So stick correction = 100% trim in 10 spins.
		t1 = t1 * gain * 0.1f;
		
		//cap at 100%
		if (t1>1.0f) t1 = 1.0f;
		t1 = t1 * dir;
		return(t1);
	}
	
	// rate mode is better for tail gear which requires constant helping.
	public float getRatePosition(float stickPos, float curRot, float dt)
	{
		float angAccelUnwant = 0.0f;
		if (oldRot == -999)
		{
			oldRot = curRot;
		}
		else
		{
			angAccelUnwant = oldRot - curRot;
		}
		oldRot = curRot;
		
		curPos  = curPos + curRot;
		targetPos = targetPos + stickPos * maxRotRate * dt;
		t1 = 1.0f*stickPos - angAccelUnwant/dt/50.0f;
		
		// 0.04 = 25 revolutions go to wind up
		t1 = t1 * gain * 0.04f;
		
		//cap at 100%
		if (t1>1.0f) t1 = 1.0f;
		if (t1<-1.0f) t1 = -1.0f;
		return(t1);
	}

}
