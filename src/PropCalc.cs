/*
 * Static propeller formulas working in inches, RPM and metres per second. They convert between
 * pitch in inches and blade angle, and between airflow speed and the pitch the air advances per
 * revolution. Thrust and torque start from a force that grows with rpm² and diameter⁴ and take the
 * angle of attack as blade angle minus inflow angle. They then project the given airfoil's lift
 * and drag coefficients along or across the flow. Torque is returned in pound-feet, which the
 * horsepower helpers combine with RPM.
 */
using UnityEngine;

public class PropCalc
{
	public static float debug=0;

	public PropCalc() { }

	//---------------------------------------
	public static float getPitchRad(float diamInch, float pitchInch){
		// Helix angle of a blade section: atan(pitch/(π·diameter)). A 10-inch prop with 5-inch
		// pitch gives atan(0.159) ≈ 0.158 rad, about 9.0 degrees.
		float rad=(float)System.Math.Atan(pitchInch/(diamInch*System.Math.PI));
		return rad;
	}
	//---------------------------------------
	public static float getPitchDegree(float diamInch, float pitchInch){
		float deg=(float)System.Math.Atan(pitchInch/(diamInch*System.Math.PI));
		deg=(float)(180d*(deg/System.Math.PI));
		return deg;
	}
	//---------------------------------------
	public static float getPitchInch(float diamInch, float degree){
		degree=(float)(degree/180f*System.Math.PI);
		float pitch=(float)(System.Math.Tan(degree)*diamInch*System.Math.PI);
		return pitch;
	}
	//---------------------------------------
	public static float getCoefLift(float inp, float[] curve){
		// The angle in radians is scaled so π/2 maps to 1 and clamped to [0, 1], so negative
		// angles read the first curve entry.
		inp=inp*2f/Mathf.PI;
		if(inp>1){inp=1;}
		if(inp<0){inp=0;}

		if(curve==null){return inp;}
		int arrL=curve.Length;
		if(arrL==0){return inp;}
		if(arrL==1){
			inp=curve[0];
		}else{
			float tmp=inp*(arrL-1);
			int flr=(int)System.Math.Floor(tmp);
			if(flr==arrL-1){
				inp=curve[arrL-1];
			}else{
				inp=curve[flr] + (curve[flr+1]-curve[flr]) * (tmp-flr);
			}
		}
		return inp;
	}
	//---------------------------------------
	public float getRelativePropPitch(float pitchInch, float rpm, float speed){
		float flowPitch=getPropPitchInch(speed,rpm);
		float relPitch=pitchInch-flowPitch;
		return relPitch;
	}
	//---------------------------------------
	public float getRelativePropPitchDeg(float diam, float pitchDeg, float rpm, float speed){
		float flowPitch=getPropPitchInch(speed,rpm);
		float flowDeg=getPitchDegree(diam,flowPitch);
		float relDeg=pitchDeg-flowDeg;
		return relDeg;
	}
	//---------------------------------------
	public static float getPropSpeedMS(float pitchInch, float rpm){
		// pitch*rpm is inches per minute; 0.000947 turns that into miles per hour and 0.44704 into
		// m/s. Pitch 5 at 10000 RPM gives about 21.2 m/s.
		float speed=pitchInch*rpm*0.000947f;
		speed=speed*0.44704f;
		return speed;
	}
	//---------------------------------------
	public static float getPropPitchInch(float speedMs, float rpm){
		// Near-zero RPM returns ±1000 inches, signed by the airflow, instead of dividing by almost
		// zero.
		if(Mathf.Abs(rpm)<0.1f){
			if(speedMs>=0){return 1000f;}
			return -1000f;
		}
		// Metres per revolution times 39.37 gives inches.
		float pitch=speedMs/(rpm/60f)*39.37f;
		return pitch;
	}
	//---------------------------------------
	public static float getPropThrustNt(float diamInch, float deg, float rpm, float propLiftAdjustment, float propSpeedMs, Airfoil wing){
		// The diameter is scaled by 0.75 before every use below, including the pitch-angle
		// conversion.
		diamInch=diamInch*0.75f;
		float coef=5.0835492e-11f;
		float force=propLiftAdjustment*coef*rpm*rpm*diamInch*diamInch*diamInch*diamInch;
		float flowPitch=getPropPitchInch(propSpeedMs,rpm);
		float flowDeg=getPitchDegree(diamInch,flowPitch);
		float attackDeg=deg-flowDeg;
		float flowRad=flowDeg*Mathf.PI/180f;
		// The lift coefficient is projected by the cosine of the inflow angle, and drag is
		// subtracted by its sine; negative RPM flips the thrust direction.
		float lift=Mathf.Cos(flowRad)*wing.computeLiftCoef(attackDeg)*force;
		float drag=-Mathf.Sin(flowRad)*(wing.computeDragCoef(attackDeg)*force);
		float total=lift+drag;
		force=total;
		if(rpm<0){force=-force;}
		if(float.IsInfinity(force)){force=0;}
		return force;
	}
	//---------------------------------------
	public static float getPropTorque(float diamInch, float deg, float rpm, float propDragAdjustment, float propInducedDragAdjustment, float propSpeedMs, Airfoil wing){
		diamInch=diamInch*0.75f;
		float coef=5.0835492e-11f;
		float force=propDragAdjustment*coef*rpm*rpm*diamInch*diamInch*diamInch*diamInch;
		float flowPitch=getPropPitchInch(propSpeedMs,rpm);
		float flowDeg=getPitchDegree(diamInch,flowPitch);
		float attackDeg=deg-flowDeg;
		float flowRad=flowDeg*Mathf.PI/180f;
		float inducedDrag=0;
		// Induced drag is added only above 60 RPM.
		if(Mathf.Abs(rpm)>60f){
			inducedDrag=force*2f*1e+08f*0.1f*propInducedDragAdjustment/(rpm*rpm*diamInch*diamInch);
		}
		float angleRad=flowRad;
		// Below 5 degrees of inflow the blade angle is used for projection instead.
		if(Mathf.Abs(flowDeg)<5f){
			angleRad=deg*Mathf.PI/180f;
		}
		float lift=Mathf.Sin(angleRad)*wing.computeLiftCoef(attackDeg)*force;
		float drag=Mathf.Cos(angleRad)*wing.computeDragCoef(attackDeg)*force;
		float total=lift+drag;
		total=total+inducedDrag;
		// Below 360 RPM with more than 1 m/s of airflow the aerodynamic result is replaced by
		// 2.1*deg*|speed|/90, negated for positive airflow.
		if(Mathf.Abs(rpm)<360f && Mathf.Abs(propSpeedMs)>1f){
			total=2.1f*deg*Mathf.Abs(propSpeedMs)/90f;
			if(propSpeedMs>0){total=-total;}
		}
		if(rpm<-360f){total=-total;}
		force=total;
		// Force divided by 4.4394 gives pounds, then times the scaled radius in feet gives
		// pound-feet.
		float pounds=force/4.4394f;
		float radius=diamInch/2f;
		force=pounds*(radius/12f);
		if(float.IsInfinity(force)){force=0;}
		return force;
	}
	//---------------------------------------
	public static float getPropHP(float diamInch, float pitchDeg, float rpm, float propDragAdjustment, float propInducedDragAdjustment, float propSpeedMs, Airfoil wing){
		float torque=getPropTorque(diamInch,pitchDeg,rpm,propDragAdjustment,propInducedDragAdjustment,propSpeedMs,wing);
		// Pound-feet times RPM over 5252 gives horsepower.
		return torque*rpm/5252f;
	}
	//---------------------------------------
	public static float getHPFromTorque(float t, float rpm){
		return t*rpm/5252f;
	}
	//---------------------------------------
	public static float getTorqueFromHP(float hp, float rpm){
		// Any RPM below 0.1, negatives included, returns 0 torque.
		if(rpm<0.1f){return 0;}
		return hp*5252f/rpm;
	}
	//---------------------------------------
	public static float getNtFromLb(float l){
		return l*4.445213f;
	}
	//---------------------------------------
	public static float getLbFromNt(float n){
		return n/4.445213f;
	}
}
