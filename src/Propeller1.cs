/*
 * Propeller thrust with water coupling and optional angular damping. Fluid volume messages track
 * the water surface height at the lift point and share it through ModelContext. For boats, thrust
 * fades as the propeller rises out of the water. Thrust uses the same airspeed curve as Propeller
 * but scales it by half the throttle. When propDampCoef is positive, extra forces oppose roll, yaw
 * and pitch rates in proportion to rpm.
 */
using UnityEngine;
using System;


public class Propeller1 : MonoBehaviour {
	
	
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

	public float thrust;
	
	public float thrustZero = 6;
	public float thrustOpt = 9.8f;
	
	float throttle;
	
	Vector3 localLiftVect;
	public Vector3 worldLiftVect;
	Vector3 localLiftPos;
	Vector3 worldLiftPos;

	Vector3 localLiftVect1;
	public Vector3 worldLiftVect1;
	Vector3 localLiftPos1;
	Vector3 worldLiftPos1;
	
	Vector3 vRot; 
	public float propDampCoef;

	float waterFlag;
	float waterLevel;
	int waterCount;
	
	void Start () {
		ctx = Context.getContext();
		mctx = this.transform.root.gameObject.GetComponent<ModelContext>();
		
		localLiftPos = new Vector3(0, 0, 0);	
		
		localLiftVect = liftVect;
		localLiftVect.Normalize();
	}
	
	/// <summary>
	/// Stores the surface height directly above the lift point and counts overlapping volumes. With
	/// overlapping volumes, the last one entered sets the level.
	/// </summary>
	public void OnFluidVolumeEnter(FluidVolumeMessage message) {
		waterFlag = 1;
		waterLevel = message.fluidVolume.ProjectPointOntoSurface(worldLiftPos).y;
		mctx.setWaterLevel(waterLevel);
		waterCount++;
	}

	public void OnFluidVolumeExit(FluidVolumeMessage message) {
		waterCount--;
		// The level is reset to -1000 only when the last overlapping volume is left. Until the
		// first entry, waterLevel is 0.
		if(waterCount == 0){
			waterFlag = 0;
			waterLevel = -1000;
			mctx.setWaterLevel(waterLevel);
		}
	}

	public float pitchCoefMax = 1.2f;
	public float pitchCoefMin = 0.9f;
	public string name = "prop";
    public float propWashCoef = 1.0f;
	
	int i;
	
	Vector3 speedVect;
	Vector3 localSpeedVect;
	
	float speedMS;
	float speedY;

    public float zRotDampCoef;
    public float yRotDampCoef;
    public float xRotDampCoef;

	
	void FixedUpdate(){
		
		if(ctx == null) return;
		if(ctx.ctl == null) return;
		if(mctx == null) return;
		
		//make a thurst here

		i++;
		
		throttle = ctx.ctl.getAxis(channel);
		if(reverse)throttle = -throttle;
		
		throttle = 1 + throttle;

		worldLiftPos = transform.TransformPoint(localLiftPos);
		mctx.setPropLevel(worldLiftPos.y);
		if(mctx.getMType() == Context.M_BOAT){
			// fr is the height of the lift point above the water. At 0.05 above, fr becomes 0.5
			// and thrust is halved. At 0.1 or more there is no thrust, and below the surface
			// thrust is full.
			float fr = worldLiftPos.y - waterLevel;
			if(fr > 0){
				float frBound = 0.1f;
				if(fr > frBound)fr = frBound;
				fr = 1 - fr/frBound;
				throttle = throttle*fr;
			}
		}
		
		if(ctx.crashFlag > 0) throttle = 0;
		
		mctx.rpm = throttle/2;
		
		// Halving throttle keeps thrust scaling in the range 0 to 1, where Propeller uses 0 to 2.
		throttle = throttle/2;
		
		speedVect = mctx.body.velocity;
		localSpeedVect = transform.InverseTransformDirection(speedVect);
		speedMS = speedVect.magnitude;
		speedY = Math.Abs (localSpeedVect.y);
		
		optSpeed1 = optSpeed*throttle;
		maxSpeed1 = maxSpeed*throttle;
		
		//overturn protection
		if(speedY > 2*maxSpeed1){
			speedY = 2*maxSpeed1;
		}
		
		// Same curve as Propeller: rising from thrustZero to thrustOpt up to optSpeed, then
		// falling to 0 at maxSpeed. Beyond the throttle-scaled maxSpeed1, the excess speed gives
		// reverse thrust at half strength.
		if(speedY <= maxSpeed1){
			if(speedY <= optSpeed)thrust = linValue(0, optSpeed, thrustZero, thrustOpt, speedY);
			else thrust = linValue(optSpeed, maxSpeed, thrustOpt, 0, speedY);
		}
		else{
			speedY = speedY - maxSpeed1;
			if(speedY <= optSpeed)thrust = linValue(0, optSpeed, thrustZero, thrustOpt, speedY);
			else thrust = linValue(optSpeed, maxSpeed, thrustOpt, 0, speedY);
			thrust = -thrust*0.5f;
		}
		
		thrust = thrust*throttle;
		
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


        //additional proeller rotation anti-torque, before but in proper form
        if(propDampCoef > 0){//more stable roll

            // The angular velocity is converted into the body's local frame so that x, y and z are
            // pitch, yaw and roll about the body axes.
            vRot = mctx.body.angularVelocity;
            vRot = mctx.body.transform.InverseTransformDirection(vRot);

            if(zRotDampCoef > 0){//more stable roll
                localLiftPos1.Set (1, 0, 0);
                // A y force at local x 1 gives a torque about z of -vRot.z times the coefficients,
                // opposing roll. Being a single force, it also pushes the body upward or downward.
                localLiftVect1.Set (0, - vRot.z*zRotDampCoef*propDampCoef*mctx.rpm, 0);
                worldLiftPos1 = mctx.body.transform.TransformPoint (localLiftPos1);
                worldLiftVect1 = mctx.body.transform.TransformDirection (localLiftVect1);
                mctx.body.AddForceAtPosition (worldLiftVect1, worldLiftPos1);
            }

            if (yRotDampCoef > 0.0f){
                //turning stability
                localLiftPos1.Set (1, 0, 0);
                // A z force at local x 1 gives a torque about y of -vRot.y times the coefficients,
                // opposing yaw. It also adds a sideways push.
                localLiftVect1.Set(0, 0, vRot.y*yRotDampCoef*propDampCoef*mctx.rpm);
                worldLiftPos1 = mctx.body.transform.TransformPoint (localLiftPos1);
                worldLiftVect1 = mctx.body.transform.TransformDirection (localLiftVect1);
                
                mctx.body.AddForceAtPosition (worldLiftVect1, worldLiftPos1);


            }

            //turning stability
            if(xRotDampCoef != 0){
                // Two equal and opposite y forces at local z +1 and -1 each give half the torque
                // about x, totalling -vRot.x times the coefficients. Their linear parts cancel, so
                // only pitch is damped.
                localLiftPos1.Set (0, 0, 1);
                localLiftVect1.Set(0, vRot.x*xRotDampCoef*propDampCoef*0.5f*mctx.rpm, 0);
                worldLiftPos1 = mctx.body.transform.TransformPoint (localLiftPos1);
                worldLiftVect1 = mctx.body.transform.TransformDirection (localLiftVect1);
                mctx.body.AddForceAtPosition (worldLiftVect1, worldLiftPos1);
                
                localLiftPos1.Set (0, 0, - 1);
                localLiftVect1.Set(0, - vRot.x*xRotDampCoef*propDampCoef*0.5f*mctx.rpm, 0);
                worldLiftPos1 = mctx.body.transform.TransformPoint (localLiftPos1);
                worldLiftVect1 = mctx.body.transform.TransformDirection (localLiftVect1);
                mctx.body.AddForceAtPosition (worldLiftVect1, worldLiftPos1);
            }

        }


	}

	float linValue(float x1, float x2, float fx1, float fx2, float x){
		if(x > x2)x = x2;
		if(x < x1)x = x1;
		if(x1 > x2)x1 = x2;
		if(x2 == x1)return 0;
		else return fx1 + (fx2-fx1)*(x-x1)/(x2-x1);
	}
}
