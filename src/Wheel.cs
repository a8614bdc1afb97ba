/*
 * Configures one wheel collider from the current item's settings and drives it each physics step
 * from the control channels. Start registers the collider in the model's wheel map under this
 * object's name, then calls setParams. setParams fills the friction curves, spring and brake
 * values, keeping defaults for keys that are missing. FixedUpdate reapplies all of them to the
 * collider and sets steering from the chosen channel. It also varies damping and brake torque with
 * the body's speed.
 */
using UnityEngine;

public class Wheel : MonoBehaviour {
	
	Context ctx;
	ModelContext mctx;
	float steer;
	WheelCollider col;
	int stepCount;
	WheelFrictionCurve ffc=new WheelFrictionCurve();
	WheelFrictionCurve sfc=new WheelFrictionCurve();
	JointSpring js=new JointSpring();
	public int reverse;
	
	public float spring=60;
	public float targetPosition=0.04f;
	public float travel=0.1f;
	public int channel=4;
	public float radius=0.03f;
	public float maxAngle;
	public float damper;
	public float loBrake=0.002f;
	public float hiBrake=0.006f;
	
	float steerAngle=0f;
	
	void Start () {
		ctx=Context.getContext();
		mctx=transform.root.gameObject.GetComponent<ModelContext>();
		col=(WheelCollider)gameObject.GetComponent(typeof(WheelCollider));
		mctx.wheels[gameObject.name]=col;
		
		setParams(ctx.curItem);
	}
	
	/// <summary>
	/// A lookup counts as found only when it returns more than GameItem.P_ERR; otherwise the
	/// default written just before it stays. A null item leaves every field unchanged.
	/// </summary>
	public void setParams(GameItem gi) {
		if(gi==null) {
			return;
		}
		float d=0;
		string p=gameObject.name;
		
		maxAngle=0;
		d=gi.getParamNum(p+".maxAngle",0);
		if(d>GameItem.P_ERR) {
			maxAngle=d;
		}
		
		ffc.extremumSlip=1;
		ffc.extremumValue=20000;
		ffc.asymptoteSlip=2;
		ffc.asymptoteValue=10000;
		ffc.stiffness=1;
		
		sfc.extremumSlip=1;
		sfc.extremumValue=20000;
		sfc.asymptoteSlip=2;
		sfc.asymptoteValue=10000;
		sfc.stiffness=1;
		
		// The forward and sideways curves both read the same five values, indexes 0 to 4 under the
		// wheel's own name, so they end up equal.
		d=ctx.curItem.getParamNum(p,0);
		if(d>GameItem.P_ERR) {
			ffc.extremumSlip=d;
		}
		d=ctx.curItem.getParamNum(p,1);
		if(d>GameItem.P_ERR) {
			ffc.extremumValue=d;
		}
		d=ctx.curItem.getParamNum(p,2);
		if(d>GameItem.P_ERR) {
			ffc.asymptoteSlip=d;
		}
		d=ctx.curItem.getParamNum(p,3);
		if(d>GameItem.P_ERR) {
			ffc.asymptoteValue=d;
		}
		d=ctx.curItem.getParamNum(p,4);
		if(d>GameItem.P_ERR) {
			ffc.stiffness=d;
		}
		if(Context.debugFlag) {
			Debug.Log("getFC "+p+" "+ffc.extremumSlip+" "+ffc.extremumValue+" "
				+ffc.asymptoteSlip+" "+ffc.asymptoteValue+" "+ffc.stiffness);		
		}
		d=ctx.curItem.getParamNum(p,0);
		if(d>GameItem.P_ERR) {
			sfc.extremumSlip=d;
		}
		d=ctx.curItem.getParamNum(p,1);
		if(d>GameItem.P_ERR) {
			sfc.extremumValue=d;
		}
		d=ctx.curItem.getParamNum(p,2);
		if(d>GameItem.P_ERR) {
			sfc.asymptoteSlip=d;
		}
		d=ctx.curItem.getParamNum(p,3);
		if(d>GameItem.P_ERR) {
			sfc.asymptoteValue=d;
		}
		d=ctx.curItem.getParamNum(p,4);
		if(d>GameItem.P_ERR) {
			sfc.stiffness=d;
		}
		if(Context.debugFlag) {
			Debug.Log("getFC "+p+" "+sfc.extremumSlip+" "+sfc.extremumValue+" "
				+sfc.asymptoteSlip+" "+sfc.asymptoteValue+" "+sfc.stiffness);		
		}		
		
		js.damper=1000f;
		damper=1000f;
		js.spring=60f;
		js.targetPosition=0.04f;
		// The damper goes to the damper field, not to js, and is applied in FixedUpdate.
		d=gi.getParamNum(p+".damper",0);
		if(d>GameItem.P_ERR) {
			damper=d;
		}
		
		d=gi.getParamNum(p+".spring",1);
		if(d>GameItem.P_ERR) {
			js.spring=d;
		}
		d=gi.getParamNum(p+".targetPosition", 0);
		if(d>GameItem.P_ERR) {
			js.targetPosition=d;
		}
		
		travel=0.1f;
		d=gi.getParamNum(p+".travel",0);
		if(d>GameItem.P_ERR) {
			travel=d;
		}
		
		channel=4;
		d=gi.getParamNum(p+".channel",0);
		if(d>GameItem.P_ERR) {
			channel=(int)d;
		}
		
		reverse=0;
		d=gi.getParamNum(p+".reverse",0);
		if(d>GameItem.P_ERR) {
			reverse=(int)d;
		}
		
		radius=0.03f;
		d=gi.getParamNum(p+".radius",0);
		if(d>GameItem.P_ERR) {
			radius=d;
		}
		
		loBrake=0.002f;
		d=gi.getParamNum(p+".loBrake",0);
		if(d>GameItem.P_ERR) {
			loBrake=d;
		}
		
		hiBrake=0.006f;
		d=gi.getParamNum(p+".hiBrake",0);
		if(d>GameItem.P_ERR) {
			hiBrake=d;
		}
		
		if(Context.debugFlag) {
			Debug.Log(p+" spring "+js.spring+" "+js.targetPosition+" "+js.damper);
		}
		
		if(Context.debugFlag) {
			Debug.Log(p+" travel="+travel+" ch="+channel+" r="+radius+" damper="+damper
				+" rad="+radius);
		}
	}
	
	void FixedUpdate () {
		if(col==null) {
			return;
		}
		if(ctx==null) {
			return;
		}
		if(mctx==null) {
			return;
		}
		if(ctx.ctl==null) {
			return;
		}
		
		mctx.wheels[gameObject.name]=col;
		stepCount++;
		steer=ctx.ctl.getAxis(channel);
		if(reverse==1) {
			steer=-steer;
		}
		// An axis value of 0.5 with maxAngle 30 steers 15 degrees; reverse=1 flips the side.
		steerAngle= steer * maxAngle;
		col.steerAngle=steerAngle;
		col.radius=radius;
		col.suspensionDistance=travel;
		col.motorTorque=0;
		col.enabled=true;
		col.sidewaysFriction=sfc;
		col.forwardFriction=ffc;
		// JointSpring is a struct, so this copies js; the damper computed below reaches the
		// collider on the next step.
		col.suspensionSpring=js;
		js.damper=damper;
		
		Vector3 velocity=mctx.body.velocity;
		velocity.y=0;
		float fullDampSpeed=0.5f;
		float spd=velocity.magnitude;
		// Below 0.3 m/s horizontal speed, a positive reading on channel 3 gives a small motor
		// torque so the wheel can start rolling.
		if(spd<0.3f) {
			if(ctx.ctl.getAxis(3) > -0) {
				col.motorTorque=0.01f;	
			} else {
				col.motorTorque=0;
			}
		} else {
			col.motorTorque=0;
		}
		
		if( spd > fullDampSpeed) {
			spd=fullDampSpeed;
		}
		// When channel 3 reads above -0.5, the full configured damper is used. Otherwise damping
		// blends from 100 at rest to damper at 0.5 m/s (damper 1000 at 0.25 m/s gives 550), and it
		// is pinned at 100 below 0.05 m/s.
		if(ctx.ctl.getAxis(3)> -0.5f) {
			spd=fullDampSpeed;
		}
		js.damper=100f*(1-spd/fullDampSpeed)+damper*spd/fullDampSpeed;
		if(spd<0.05f) {
			js.damper=100;
		}	
		
		float stopspd=5;
		float brakeSpeed=velocity.magnitude;
		if(brakeSpeed>stopspd) {
			brakeSpeed=stopspd;
		}
		// Brake torque blends linearly from loBrake at rest to hiBrake at 5 m/s and above; at 2.5
		// m/s the defaults give 0.001+0.003 = 0.004.
		col.brakeTorque=loBrake*(1-brakeSpeed/stopspd) + hiBrake*brakeSpeed / stopspd;	
	}
	
}
