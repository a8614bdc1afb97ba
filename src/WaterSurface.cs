/*
 * Turns the motion of a flat surface through water into lift and drag forces on the model's
 * rigidbody. Start measures the mesh's horizontal bounds to get an area and a center point. Each
 * FixedUpdate then takes that point's velocity from its change in position and converts it into an
 * attack angle. It looks the angle up in the lift and drag tables and adds the forces to the body
 * held by the root's ModelContext. When washCoef is positive, a second pass adds lift from the
 * named propeller's wash, reusing the center point computed by the first pass.
 */
using System;
using UnityEngine;

/// <summary>
/// Water surface.
/// VERY SIMPLIFIED
/// </summary>
public class WaterSurface : MonoBehaviour {
	protected GameObject propObject;
	public string propObjectName="propeller1";
	protected Propeller1 prop;
	
	#region Lift
	/// <summary>
	/// Each Index array lists angles in degrees in ascending order, and the Data array at the same
	/// position holds the coefficient for that angle; the lookups interpolate linearly between
	/// neighbours, so paired arrays must keep equal length and ascending indexes starting at 0.
	/// </summary>
	float[] customLiftIndex180Pos={0,5,10,16,20,25,30,45,50,60,80,90,100,120,130,135,150,155,160,164,170,175,180};
	float[] customLiftData180Pos={0,0.49f,0.8f,0.7f,0.75f,0.85f,1f,1.1f,1.05f,0.9f,0.35f,0,0.35f,0.9f,1.05f,1.1f,1f,0.85f,0.75f,0.7f,0.8f,0.49f,0};
	float[] customDragIndex180Pos={0,10,11,20,25,30,50, 60,70,80,90,100,110,120,130,150,155,160,169,170,180};
	float[] customDragData180Pos={0,0.02f,0.11f,0.30f,0.4f,0.6f,   1.3f,1.5f,1.7f,1.80f,1.81f,1.8f,1.7f,1.5f,1.3f,0.6f,0.4f,0.30f,0.11f,0.02f,0};
	
	float[] customLiftIndex180Neg={0,5,10,16,20,25,30,45,50,60,80,90,100,120,130,135,150,155,160,164,170,175,180};
	float[] customLiftData180Neg={0,0.49f,0.8f,0.7f,0.75f,0.85f,1f,1.1f,1.05f,0.9f,0.35f,0,0.35f,0.9f,1.05f,1.1f,1f,0.85f,0.75f,0.7f,0.8f,0.49f,0};
	float[] customDragIndex180Neg={0,10,11,20,25,30,50, 60,70,80,90,100,110,120,130,150,155,160,169,170,180};
	float[] customDragData180Neg={0,0.02f,0.11f,0.30f,0.4f,0.6f,   1.3f,1.5f,1.7f,1.80f,1.81f,1.8f,1.7f,1.5f,1.3f,0.6f,0.4f,0.30f,0.11f,0.02f,0};
	#endregion
	
	/// <summary>
	/// Local mesh bounds; the extreme starting values are replaced by the first vertex, and
	/// getMeshInfo later turns them into offsets from centerMove.
	/// </summary>
	float lX=9999,hX=-9999;
	float lZ=9999,hZ=-9999;
	float lY=9999,hY=-9999;
	Vector3 centerMove=new Vector3();
	
	//part variables
	Vector3 ptOld=new Vector3(999,0,0);
	/// <summary>
	/// Scales the mesh-derived area once in Start, so changing it afterwards has no effect.
	/// </summary>
	public float wingSizeCoef=1f;
	
	/// <summary>
	/// Kept between steps: when the flow is almost vertical the cross products are skipped and the
	/// previous lift direction is reused.
	/// </summary>
	Vector3 localLiftVect=new Vector3(0,1,0);
	
	//local coords constants
	float liftCoef=1;
	float dragCoef=1;
	float inducedDragCoef=1;
	float liftPosXCoef=0.25f;
	float liftPosZCoef=0.25f;

	float wingSize;
	float oneDeg=0.017453292f;
	
	/// <summary>
	/// Zero or less skips the propeller wash pass entirely.
	/// </summary>
	public float washCoef = 0;
	private float liftPosXLocked = 0;
	private float liftPosZLocked = 0;
	
	
	// Variables for propwash
	int vnum=100;
	Vector3 pt;
	ModelContext mctx;
	int stepCount;
	Vector3 worldSpeedVect;
	Vector3 windVect=new Vector3();
	Vector3 localSpeedVect;
	Vector3 localSpeedVectNorml;
	Vector3 worldLiftVect;
	Vector3 localDragVect;
	Vector3 worldDragVect;
	Vector3 vect1;
	Vector3 localLiftPos;
	Vector3 worldLiftPos;
	float mySpeedMs;
	float lift;
	float drag;
	float alfaDeg;
	float alfa90;
	float s1;
	float attackAngle;
	int k;
	Vector3 thrustVect;
	
	
	
	/// <summary>
	/// Ring buffer of the last vnum vectors written by addVect; vind is the next slot to write and
	/// vcnt counts every write ever made.
	/// </summary>
	Vector3[] vects;
	int vind;
	int vcnt;
	float[] lInd;
	float[] lData;
	
	/// <summary>
	/// getMeshInfo must run before the area is scaled, since it is what sets wingSize from the
	/// bounds.
	/// </summary>
	void Start () {
		mctx=transform.root.gameObject.GetComponent<ModelContext>();
		getMeshInfo();
		wingSize=wingSize*wingSizeCoef;
		propObject=GameObject.Find(propObjectName);
		if(propObject!=null) {
			prop=propObject.GetComponent<Propeller1>();
		}
	}
	
	void FixedUpdate () {
		if(mctx==null) {
			return;
		}
		stepCount++;
		// The propeller is looked up by name every step, so one that appears later is picked up;
		// if the lookup fails, the previously found prop is kept.
		propObject=GameObject.Find(propObjectName);
		if(propObject!=null) {
			prop=propObject.GetComponent<Propeller1>();
		}
		if(prop==null) {
			if(Context.debugFlag) {
				Debug.Log("name "+gameObject.name+" prop is null !!!"+stepCount);
			}
		}
		// Order matters: updateForces sets pt, which updatePropForces reads to decide whether the
		// water coefficient applies.
		updateForces();
		if (washCoef > 0f) {
			updatePropForces();
		}
		
	}
	
	void addVect(Vector3 v) {
		if(vects==null) {
			vects=new Vector3[vnum];
		}
		vects[vind]=v;
		vind++;
		vcnt++;
		if(vind>vnum-1) {
			vind=0;
		}
	}
	
	/// <summary>
	/// Returns the j-th most recent vector, with j clamped to 1..vnum and dropped to 1 when fewer
	/// than j were written; with vind=2 and j=3, a=-1 and slot 99 is read. vects is only allocated
	/// by addVect, so at least one addVect call must come first.
	/// </summary>
	Vector3 getVect(int j) {
		if(j<1) {
			j=1;
		}
		if(j>vnum) {
			j=vnum;
		}
		int a=0;
		if(j>vcnt) {
			j=1;
		}
		a=vind-j;
		if(a>=0) {
			return vects[a];
		} else {
			return vects[vnum+a];
		}
	}

	// Update propwash for drag test.
	protected void updatePropForces() {
		if (prop == null) {
			return;
		}
		// With negative thrust no wash force is applied.
		if (prop.thrust < 0f) {
			return;
		}
		
		
		// Get propwash:
		thrustVect = -prop.propWashCoef * washCoef * prop.worldLiftVect;
		
		// The wash takes the place of the motion-based flow: its vector, opposite the propeller's
		// lift vector and scaled by both wash coefficients, is what the angle and lift below are
		// derived from.
		localSpeedVect=transform.InverseTransformDirection(thrustVect);
		
		localSpeedVectNorml=localSpeedVect;
		localSpeedVectNorml.Normalize();
		
		// 0=horizontal
		// -90 to -180 : front from the top
		// 90 to 180 : rear from the top
		alfaDeg=-((float)Math.Asin(localSpeedVectNorml.y)/oneDeg);
		
		float advSign=localSpeedVect.z;
		if(Math.Abs(localSpeedVect.x)>Math.Abs(localSpeedVect.z)) {
			advSign=localSpeedVect.x;
		}
		if( Math.Sign(advSign) <0) {
			if(alfaDeg>0) {
				alfaDeg=90 + (90 - alfaDeg);
			} else {
				alfaDeg=-(180+alfaDeg);
			}
		}
		
		attackAngle=-alfaDeg;
		
		alfa90=attackAngle;
		// Lift direction calc
		if (attackAngle>90) {
			alfa90=-180+attackAngle;
		} else if (attackAngle< -90) {
			alfa90=180+attackAngle;
		}		
		
		if (Math.Abs(attackAngle)<89.9f || Math.Abs(attackAngle)>90.1f) {
			vect1=Vector3.Cross(localSpeedVectNorml,Vector3.up);
			localLiftVect=Vector3.Cross(localSpeedVectNorml,vect1);			
			localLiftVect=-localLiftVect;
		}
		localDragVect=localSpeedVect;
		// Coeficient that reduces lift and lift posX coefficient
		// to zero at 90, -90 and 180 degrees.
		float liftPosXAttackCoef=1-Math.Abs(alfa90/90);
		// Same for liftPosZ
		float liftPosZAttackCoef=liftPosXAttackCoef;
		if(liftPosXLocked==1) {
			liftPosXAttackCoef=1;
		}
		if(liftPosZLocked==1) {
			liftPosZAttackCoef=1;
		}
		
		localLiftPos=new Vector3(localSpeedVectNorml.x,0,localSpeedVectNorml.z);
		localLiftPos.Normalize();
		localLiftPos.x=-localLiftPos.x*lX*liftPosXAttackCoef*liftPosXCoef+centerMove.x;
		localLiftPos.y=0;
		localLiftPos.z=-localLiftPos.z*lZ*liftPosZAttackCoef*liftPosZCoef+centerMove.z;
		
		float li=getLiftCoefV4(attackAngle);
		
		mySpeedMs=localSpeedVect.magnitude;
		float waterCoef=1;
		if(pt.y<mctx.getWaterLevel()) {
			waterCoef=mctx.getWaterCoef();
		}
		float kofd=liftCoef*0.3f*mctx.liftCoef*waterCoef;
		lift=wingSize * mySpeedMs * mySpeedMs * kofd * li;
		localLiftVect.Normalize();
		localDragVect.Normalize();
		localLiftVect=localLiftVect*lift;
	
		localLiftPos=localLiftPos*0;	// Hack goes below now...
		worldLiftPos=transform.TransformPoint(localLiftPos);
		worldLiftVect=transform.TransformDirection(localLiftVect);
		// Only lift is applied for the wash; this pass adds no drag.
		mctx.body.AddForceAtPosition(worldLiftVect,worldLiftPos);
		
	}
	
	protected void updateForces() {
		// The sampled point is the center of the mesh's horizontal bounds, moved to world space.
		pt=centerMove;
		pt=transform.TransformPoint(pt);
		if(mctx.getWind()!=null) {
			windVect=mctx.getWind().getWindVect(pt);
		}
		float dt=Time.deltaTime;
		// A floor of 0.01 s keeps the finite difference from growing huge on a very short step.
		if(dt<0.01f) {
			dt=0.01f;
		}
		// x=999 marks that no earlier sample exists; on that first step worldSpeedVect keeps its
		// old value, zero at start, so no force arises.
		if(ptOld.x!=999) {
			// Negated so the vector points along the flow meeting the surface, then the wind
			// vector is subtracted; moving 0.02 m forward in 0.02 s gives a flow of 1 m/s
			// backward.
			worldSpeedVect=-(pt-ptOld)/dt;
			worldSpeedVect=worldSpeedVect-windVect;
		} else {
			ptOld=pt;
		}
		ptOld=pt;
		localSpeedVect=transform.InverseTransformDirection(worldSpeedVect);
		
		localSpeedVectNorml=localSpeedVect;
		localSpeedVectNorml.Normalize();
		
		// 0=horizontal
		// -90 to -180 : front from the top
		// 90 to 180 : rear from the top
		alfaDeg=-((float)Math.Asin(localSpeedVectNorml.y)/oneDeg);
		
		// Asin only gives -90..90; when the larger horizontal component (z or x) is negative the
		// angle is mirrored to the 90..180 or -90..-180 side, so 30 becomes 150 and -30 becomes
		// -150.
		float advSign=localSpeedVect.z;
		if(Math.Abs(localSpeedVect.x)>Math.Abs(localSpeedVect.z)) {
			advSign=localSpeedVect.x;
		}
		if( Math.Sign(advSign) <0) {
			if(alfaDeg>0) {
				alfaDeg=90 + (90 - alfaDeg);
			} else {
				alfaDeg=-(180+alfaDeg);
			}
		}
		
		attackAngle=-alfaDeg;
		
		// alfa90 folds the angle back into -90..90, so 150 becomes -30; the position coefficient
		// below is then 1 when alfa90 is 0 and 0 at ±90.
		alfa90=attackAngle;
		// Lift direction calc
		if (attackAngle>90) {
			alfa90=-180+attackAngle;
		} else if (attackAngle< -90) {
			alfa90=180+attackAngle;
		}		
		
		// Near ±90 the flow is almost parallel to up and the cross product nearly vanishes, so the
		// last lift direction is kept; otherwise lift is perpendicular to the flow in the vertical
		// plane that contains it.
		if (Math.Abs(attackAngle)<89.9f || Math.Abs(attackAngle)>90.1f) {
			vect1=Vector3.Cross(localSpeedVectNorml,Vector3.up);
			localLiftVect=Vector3.Cross(localSpeedVectNorml,vect1);			
			localLiftVect=-localLiftVect;
		}
		localDragVect=localSpeedVect;
		// Coeficient that reduces lift and lift posX coefficient
		// to zero at 90, -90 and 180 degrees.
		float liftPosXAttackCoef=1-Math.Abs(alfa90/90);
		// Same for liftPosZ
		float liftPosZAttackCoef=liftPosXAttackCoef;
		if(liftPosXLocked==1) {
			liftPosXAttackCoef=1;
		}
		if(liftPosZLocked==1) {
			liftPosZAttackCoef=1;
		}

		//calc lift mult coef
		localLiftPos=new Vector3(localSpeedVectNorml.x,0,localSpeedVectNorml.z);
		localLiftPos.Normalize();
		localLiftPos.x=-localLiftPos.x*lX*liftPosXAttackCoef*liftPosXCoef+centerMove.x;
		localLiftPos.y=0;
		localLiftPos.z=-localLiftPos.z*lZ*liftPosZAttackCoef*liftPosZCoef+centerMove.z;
		
		float li=getLiftCoefV4(attackAngle);
		float dr=getDragCoefV4(attackAngle);
		mySpeedMs=localSpeedVect.magnitude;
		float waterCoef=1;
		// The water coefficient applies only while the sampled center is below the water level.
		if(pt.y<mctx.getWaterLevel()) {
			waterCoef=mctx.getWaterCoef();
		}
		float kofd=liftCoef*0.3f*mctx.liftCoef*waterCoef;
		float kofdr=dragCoef*0.3f*mctx.dragCoef*waterCoef;
		float kofid=inducedDragCoef*0.3f*mctx.inducedDragCoef*waterCoef;
		// With wingSize 0.5, speed 2 m/s, every coefficient 1 and li 1, lift is 0.5*4*0.3*1 = 0.6;
		// drag adds a fixed 0.04 induced term to the table value.
		lift=wingSize * mySpeedMs * mySpeedMs * kofd * li;
		drag=wingSize * mySpeedMs * mySpeedMs * (kofdr*dr + kofid*0.04f);
		localLiftVect.Normalize();
		localDragVect.Normalize();
		localLiftVect=localLiftVect*lift;
		localDragVect=localDragVect*drag;
		
		// *** HACK
		localLiftPos=localLiftPos*0;	// Hack! Always lift at the center...

		worldLiftPos=transform.TransformPoint(localLiftPos);
		worldLiftVect=transform.TransformDirection(localLiftVect);
		worldDragVect=transform.TransformDirection(localDragVect);
		mctx.body.AddForceAtPosition(worldLiftVect,worldLiftPos);	
		mctx.body.AddForceAtPosition(worldDragVect,worldLiftPos);
	}
	
	/// <summary>
	/// Reads the mesh's local bounds with Y forced flat to 0. For vertices spanning x -1..3 and z
	/// 0..2, centerMove becomes (1,0,1), lX/hX become -2/2, lZ/hZ become -1/1 and wingSize is 4*2 =
	/// 8. Needs a MeshFilter with a mesh on this object.
	/// </summary>
	void getMeshInfo() {
		MeshFilter mf=GetComponent<MeshFilter>();
		Mesh m=mf.sharedMesh;
		Vector3[] vs=m.vertices;
		int vcount= m.vertexCount;
		for(int i=0;i<vcount;i++) {
			
			if(vs[i].x<lX) {
				lX=vs[i].x;
			}
			if(vs[i].x>hX) {
				hX=vs[i].x;
			}
			
			if(vs[i].y<lY) {
				lY=vs[i].y;
			}
			if(vs[i].y>hY) {
				hY=vs[i].y;
			}
			
			if(vs[i].z<lZ) {
				lZ=vs[i].z;
			}
			if(vs[i].z>hZ) {
				hZ=vs[i].z;
			}
		}
		lY=hY;
		// water=flat
		lY=0;
		hY=0;
		centerMove.x=(lX+hX)/2;
		centerMove.y=(lY+hY)/2;		
		centerMove.z=(lZ+hZ)/2;

		lX=lX-centerMove.x;
		hX=hX-centerMove.x;
		
		lY=lY-centerMove.y;
		hY=hY-centerMove.y;
		
		lZ=lZ-centerMove.z;
		hZ=hZ-centerMove.z;
		wingSize=(hX-lX)*(hZ-lZ);
	}
	
	/// <summary>
	/// The sign of the angle is kept for the result, and its absolute value, clamped to 0..180, is
	/// looked up. For 12 degrees, the entries 10→0.8 and 16→0.7 give 0.8 + 2*(-0.1/6) ≈ 0.767. At
	/// exactly 180 no index is greater, so 0 is returned.
	/// </summary>
	float getLiftCoefV4(float angle) {
			lInd=customLiftIndex180Pos;
			lData=customLiftData180Pos;
			float sign=1;
			if(angle<0) {
				sign=-1;
				angle=-angle;
				lInd=customLiftIndex180Neg;
				lData=customLiftData180Neg;
			}
			if(angle<0) {
				angle=0;
			}
			if(angle>180) {
				angle=180;
			}
			float ret=0;
		for(int i=0;i<lInd.Length;i++) {
			if(angle<lInd[i]) {
				float kof=(lData[i]-lData[i-1])/(lInd[i]-lInd[i-1]);
				ret=lData[i-1]+(angle-lInd[i-1])*kof;
				return ret*sign;
			}		
		}
		return ret*sign;
	}
	
	/// <summary>
	/// Same interpolation, but the result carries no sign, since drag is applied along the flow
	/// vector itself.
	/// </summary>
	float getDragCoefV4(float angle) {
		lInd=customDragIndex180Pos;
		lData=customDragData180Pos;
		if(angle<0) {
			angle=-angle;
			lInd=customDragIndex180Neg;
			lData=customDragData180Neg;
			
			if(angle<0) {
				angle=0;
			}
			
			if(angle>180) {
				angle=180;
			}
		}
		float ret=0;
		for(int i=0;i<lInd.Length;i++) {
			if(angle<lInd[i]) {
				float kof=(lData[i]-lData[i-1])/(lInd[i]-lInd[i-1]);
				ret=lData[i-1]+(angle-lInd[i-1])*kof;
				return ret;
			}			
		}
		return ret;
	}

}
