using System;
using UnityEngine;

/// <summary>
/// This provides the means by which objects can determine the
/// wind vector at a pont using a position vector.  Currently does
/// not support attachment to any game object.</br>
/// </br>
/// This creates a new vector by applying a rotation value creating
/// a new 3d cooridinate system of the point.  Then uses curves defined
/// by wind.cs to create a set of perterbations from the constant
/// "wind" vector.  Then it rotates the new vector back to the absolute
/// 3d space being used.
/// </summary>
public class Wind {
	// Gust and turbulence timing state
	internal float timeSec;
	internal float timeToGust;
	internal float gustLength;
	internal float gustMaxSpeed;
	internal float timeNoGust;
	internal float timeGustOn;
	internal float gustSpeed;
	internal float timeToGustT;
	internal float gustLengthT;
	internal float gustMaxSpeedT;
	internal float timeNoGustT;
	internal float timeGustOnT;
	internal float gustSpeedT;
	internal float timeToTurb;
	internal float turbLength;
	internal float turbMaxSpeed;
	internal float timeNoTurb;
	internal float timeTurbOn;
	internal float turbSpeed;

	internal Context ctx;
	public float loadFlag = 0;

	public float windDir = 0;

	public float oneDeg = 0.017453292f;

	public WindScript ws;
	public String windPath = "wind";
	public String windScriptName = "SummerDay3";

	public float windCoef = 1f;

	internal Vector3 zeroVect = new Vector3( 0, 0, 0);

	internal Matrix4x4 windRot = Matrix4x4.identity;
	internal Matrix4x4 windRot1 = Matrix4x4.identity;
	internal Matrix4x4 windRot2 = Matrix4x4.identity;

	public Wind(Context ctx) {
		this.ctx = ctx;
	}

	public virtual void calcWind(float dt) {
		
		loadWind();
		
		if ( ws != null ) {
			ws.update(dt);
		}
	}



	public virtual void loadWind() {
		if ( loadFlag == 0 ) {
			return;
		}
		
		loadFlag = 0;

		ws = null;
		
		if ( windScriptName == null ) {
			return;
		}
		ws = (WindScript)WindCurve.loadScript( WindCurve.windPath, windScriptName );
		
		if ( ws == null ) {
			return;
		}

	}



	// Test vect ab
	private Vector3 windVect = new Vector3(0,0,0);
	private Vector3 windVect11 = new Vector3(-10,-2,0);
	
	private Vector3 windVectAbs = new Vector3(0,0,0);
	
	public virtual Vector3 getWindVect(Vector3 pos) {
		if ( pos.x != pos.x) {
			return zeroVect;
		}
		if ( pos.y != pos.y) {
			return zeroVect;
		}
		if ( pos.z != pos.z) {
			return zeroVect;
		}
		
		if ( ws == null ) {
			return zeroVect;
		}
	
		if ( ws.winDef == null ) {
			return zeroVect;
		}
		
		try {
			 
		// First of all, rotate camera view based on current wind direction
		// which will change as a sceen changes.
		windRot = Matrix4x4.identity;
		windRot = rotXYZ( windRot, new Vector3(0, oneDeg*windDir, 0));

		Vector3 pm = new Vector3( pos.x, pos.y, pos.z );
		pm = windRot.MultiplyPoint(pm);

		// Iterate through all the wind functions
		float distShift = 0;
		float baseSpeed = 0;
		float verAngle = 0;
		float angle = 0;
		float horAngle = 0;
		float hwinMask = 1;
		float vwinMask = 1;
		float xwinMask = 1;

		Vector3 vAngle = new Vector3(0f,0f,0f);

		Vector3 wind = new Vector3(0f, 0f, 0f);
		
		for ( int ii = 0; ii < ws.winDef.Length; ii++ ) {

			if ( ws.winDef[ii].winGenSpeed == 0 ) {
				continue;
			}

			// Init the matrix for this particular transform
			windRot1 = Matrix4x4.identity;	 
			windRot2 = Matrix4x4.identity;	 
			windRot2 = rotXYZ( windRot2, ws.winDef[ii].windRotVec );

			Vector3 pm2 = new Vector3(pm.x, pm.y, pm.z);

			pm2.x = pm2.x - ws.winDef[ii].windPos.x;
			pm2.y = pm2.y - ws.winDef[ii].windPos.y;
			pm2.z = pm2.z - ws.winDef[ii].windPos.z;

			pm2 = windRot2.MultiplyPoint(pm2);

			distShift = 0;
		
			// This is for small changes in wind vect. Like a river.
			if ( ws.winDef[ii].winDist != null ) {
				for ( int jj = 0; jj < ws.winDef[ii].winDist.Length; jj++ ) {
					distShift = distShift + ws.winDef[ii].winDist[jj].getValue( pm.z );
				} 
			}
			distShift = distShift * ws.winDef[ii].winDistScale;

			// Base wind gust
			baseSpeed = 0;
			if ( ws.winDef[ii].winGen != null ) {
				for ( int jj = 0; jj < ws.winDef[ii].winGen.Length; jj++ ) {
					baseSpeed = baseSpeed + ws.winDef[ii].winGen[jj].getValue( 0 ) * ws.winDef[ii].winGenSpeed;
				} 
			}

			// Wind vertical Angle - Tends to use for above tree canopy turbulence
			angle = 0;
			if ( ws.winDef[ii].winVer != null ) {
				for ( int jj = 0; jj < ws.winDef[ii].winVer.Length; jj++ ) {
					angle = angle + ws.winDef[ii].winVer[jj].getValue( pm.x + distShift );
				} 
			}
			
			if ( ws.winDef[ii].winVerClip > 0 ) {
				if ( angle > ws.winDef[ii].winVerClip ) { angle = ws.winDef[ii].winVerClip; }
				if ( angle < -ws.winDef[ii].winVerClip ) { angle = -ws.winDef[ii].winVerClip; }
				
				angle = angle / ws.winDef[ii].winVerClip;
				
				angle = (ws.winDef[ii].winVerDeg / 180f ) *  ((float)( angle * Math.PI ));
			}
			else {
				angle = 0f;
			}
			verAngle = angle;
				
			angle = 0;
			if ( ws.winDef[ii].winHor != null ) {
				for ( int jj = 0; jj < ws.winDef[ii].winHor.Length; jj++ ) {
					angle = angle + ws.winDef[ii].winHor[jj].getValue( pm.x + distShift );
				} 
			}
			
			if ( ws.winDef[ii].winHorClip > 0 ) {
				if ( angle > ws.winDef[ii].winHorClip ) { angle = ws.winDef[ii].winHorClip; }
				if ( angle < -ws.winDef[ii].winHorClip ) { angle = -ws.winDef[ii].winHorClip; }
				
				angle = angle / ws.winDef[ii].winHorClip;
				
				angle = (ws.winDef[ii].winHorDeg / 180f ) *  ((float)( angle * Math.PI ));
			}
			else {
				angle = 0f;
			}
			horAngle = angle;

			
			vAngle = new Vector3(0, horAngle, verAngle);
			
			hwinMask = 1f;
			vwinMask = 1f;
			xwinMask = 1f;
			
			try {
				if ( ws.winDef[ii].winMask != null ) {
					if ( ws.winDef[ii].winMask.Length > 0 ) {
						hwinMask = ws.winDef[ii].winMask[0].getValue( pm2.x );
					}
					if ( ws.winDef[ii].winMask.Length > 1 ) {
						vwinMask = ws.winDef[ii].winMask[1].getValue( pm2.y );
					}
					if ( ws.winDef[ii].winMask.Length > 2 ) {
						xwinMask = ws.winDef[ii].winMask[2].getValue( pm2.z );
					}
				}
			}
			catch ( Exception e1 ) {
				Console.WriteLine(e1.ToString());
				Console.Write(e1.StackTrace);
			}
			windVect.x = baseSpeed * hwinMask * vwinMask * xwinMask * windCoef;
			windVect.y = 0;
			windVect.z = 0;
			
			
			// Rotate axis to calculate horizontal and vertical "turbulence"
			windRot1 = rotXYZ( windRot1, vAngle );
			
			// Create a new rotated point
			windVect = windRot1.MultiplyVector(windVect);
			
			
			// Transform back to real world space with both matrices
			windVect = windRot2.MultiplyVector(windVect);
			
			wind = wind + windVect;
		}
		
		// Transform back to real world space
		wind = windRot.MultiplyVector(wind);
		return wind;
		}
		catch ( Exception ) {
			return zeroVect;
		}
		
	}



	public static Quaternion QuaternionFromMatrix(Matrix4x4 m) { 
		return Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1)); 
	}

	public Matrix4x4 rotXYZ( Matrix4x4 m, Vector3 vrot) {

		m = Matrix4x4.identity;

		Vector3 position = new Vector3();
		Quaternion rotation = new Quaternion();
		Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);
		float oneDeg = 0.017453292f; 

		// Roate one direction
		rotation = Quaternion.Euler( vrot.x/oneDeg , 0f,  0f );
		rotation = rotation * Quaternion.Euler(  0f, vrot.y/oneDeg , 0f);
		rotation = rotation * Quaternion.Euler( 0f,  0f, vrot.z/oneDeg);
		
		Matrix4x4 localToWorldMatrix = Matrix4x4.TRS(position, rotation, scale);
		
		return localToWorldMatrix;
	}

	public virtual void showWindArray( float x, float y, float z, float xStep, float zStep, int xInd, int zInd) {
		Vector3 position = new Vector3();
		
		x -= ( xStep * 0.5f * xInd);
		z -= ( zStep * 0.5f * zInd);

		for ( int ii = 0; ii < xInd; ii++ ) {
			for ( int jj = 0; jj < zInd; jj++ ) {
				position.x = x + ( ii * xStep );
				position.y = y;
				position.z = z + ( jj * zStep );
				showWind( position );
			}
		}
	}

	/// <summary>
	/// showWind: Debugging tool. Pass in a location vector and it
	///  computes the displaced point.
	/// </summary>
	public virtual void showWind( Vector3 p1 ) {
		
		try {
			Vector3 v1 = getWindVect( p1 );

			Vector3 w1 = new Vector3( p1.x - (v1.x), p1.y - (v1.y), p1.z - (v1.z) );
		}
		catch ( Exception ) {
			
		}
	}
	
	
}
