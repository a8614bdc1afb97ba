/*
 * Turns a throttle channel into thrust applied to the model's rigidbody at this propeller's
 * position. Each physics step it reads the axis, sets the shared rpm on ModelContext, and derives
 * thrust from the airspeed along the local y axis. The thrust comes from a piecewise-linear curve
 * that reverses at half strength past the maximum speed. A shared crash flag cuts thrust to zero,
 * and the root object's audio pitch follows rpm.
 */
using UnityEngine;
using System;


public class Propeller : MonoBehaviour {
	
	
	Context ctx;
	ModelContext mctx;
    public int channel = 3;

	public Vector3 liftVect = new Vector3(0, 1, 0);
	public float optSpeed = 10;

	public float maxSpeed = 25;

	
	float optSpeed1 = 10;

	float maxSpeed1 = 20;
	
	Vector3 bodyVelocity;
	public bool reverse;
	public float angle;
	
	float thrust;
	
	public float thrustZero = 6;
	public float thrustOpt = 9.8f;
	
	
	float throttle;
	
	Vector3 localLiftVect;
	Vector3 worldLiftVect;
	Vector3 localLiftPos;
	Vector3 worldLiftPos;
	
	void Start () {
		ctx = Context.getContext();
		mctx = this.transform.root.gameObject.GetComponent<ModelContext>();

		localLiftPos = new Vector3(0, 0, 0);	
		
		localLiftVect = liftVect;
		localLiftVect.Normalize();
	}
	
	
	
	public float pitchCoefMax = 1.2f;
	public float pitchCoefMin = 0.9f;
	public string name = "prop";
	
	int i;
	
	Vector3 speedVect;
	Vector3 localSpeedVect;
	
	float speedMS;
	float speedY;
	
	void FixedUpdate(){
		
		if(ctx == null) return;
		if(ctx.ctl == null) return;
		if(mctx == null) return;
		
		//make a thurst here

		i++;
		
		throttle = ctx.ctl.getAxis(channel);
		if(reverse)throttle = -throttle;
		
		// With an axis in the range -1 to 1, throttle runs from 0 to 2. rpm is half of it, so rpm runs
		// from 0 to 1.
		throttle = 1 + throttle;
		
		if(ctx.crashFlag > 0) throttle = 0;
		
		mctx.rpm = throttle/2;
		
		speedVect = mctx.body.velocity;
		localSpeedVect = transform.InverseTransformDirection(speedVect);
		speedMS = speedVect.magnitude;
		speedY = Math.Abs (localSpeedVect.y);
		
		optSpeed1 = optSpeed*throttle;
		maxSpeed1 = maxSpeed*throttle;
		
		//overturn protection
		if(speedY > 2*maxSpeed1){
			// Airspeed is capped at twice the throttle-scaled maximum. With throttle 0, that cap is 0.
			speedY = 2*maxSpeed1;
		}
		
		// The branch compares against the throttle-scaled maxSpeed1, but the curve itself uses the
		// unscaled optSpeed and maxSpeed. The curve rises from thrustZero at 0 to thrustOpt at
		// optSpeed, then falls to 0 at maxSpeed. With the defaults at full throttle (2) and
		// speedY 5, thrust is 6 + 3.8*0.5 = 7.9, then 15.8 after scaling by throttle.
		if(speedY <= maxSpeed1){
			if(speedY <= optSpeed)thrust = linValue(0, optSpeed, thrustZero, thrustOpt, speedY);
			else thrust = linValue(optSpeed, maxSpeed, thrustOpt, 0, speedY);
		}
		else{
			speedY = speedY - maxSpeed1;
			if(speedY <= optSpeed)thrust = linValue(0, optSpeed, thrustZero, thrustOpt, speedY);
			else thrust = linValue(optSpeed, maxSpeed, thrustOpt, 0, speedY);
			// Past maxSpeed1, the excess speed is run through the same curve and the result
			// becomes a braking force at half strength.
			thrust = -thrust*0.5f;
		}
		
		thrust = thrust*throttle;
		
		// This reassigns from the raw liftVect, so the force grows with liftVect's length. The
		// normalisation done in Start is not used.
		localLiftVect = liftVect;	
		localLiftVect = localLiftVect*thrust;
		
		worldLiftPos = transform.TransformPoint(localLiftPos);
		worldLiftVect = transform.TransformDirection(localLiftVect);
		
		mctx.body.AddForceAtPosition(worldLiftVect, worldLiftPos);

		//audio
		if(transform.root.gameObject.audio != null){
			transform.root.gameObject.audio.pitch = pitchCoefMin + mctx.rpm*pitchCoefMax;
			if(mctx.rpm > 0.05f){
				transform.root.gameObject.audio.mute = false;
			}
			else{
				transform.root.gameObject.audio.mute = true;
			}
		}
	}
	
	/// <summary>
	/// Clamps x into the range x1 to x2 and interpolates linearly. It returns 0 when the range is
	/// empty. For example, linValue(0, 10, 6, 9.8, 5) gives 7.9.
	/// </summary>
	float linValue(float x1, float x2, float fx1, float fx2, float x){
		if(x > x2)x = x2;
		if(x < x1)x = x1;
		if(x1 > x2)x1 = x2;
		if(x2 == x1)return 0;
		else return fx1 + (fx2-fx1)*(x-x1)/(x2-x1);
	}
}
