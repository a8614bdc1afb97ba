/*
 * Maps an angle of attack in degrees to lift and drag coefficients by linear interpolation in
 * angle/coefficient tables. readAirfoils picks one of three built-in 0–90° table sets by name. For
 * any other name it reads eight number lines from a text file and passes them to the setCustom
 * methods, which keep a table only if checkNumbers accepts it and otherwise leave the 0–180°
 * defaults. computeLiftCoef and computeDragCoef then dispatch on the stored index: built-in types
 * fold the angle into 0–90°, while the custom type looks up positive and negative angles in
 * separate tables. Lookups pass the chosen table through the static lInd/lData pair.
 */
using System;
using UnityEngine;
using System.Collections;

public class Airfoil
{
	/// <summary>
	/// Filled from the first four data lines of a custom file, in the order lift angles, lift
	/// values, drag angles, drag values; null until such a file is read or when a line fails to
	/// parse.
	/// </summary>
	internal float[] liftIndexPos;
	internal float[] liftDataPos;
	internal float[] dragIndexPos;
	internal float[] dragDataPos;

	/// <summary>
	/// Same layout, taken from data lines five to eight and used for negative angles; the Neg
	/// setters negate these arrays in place when applying them.
	/// </summary>
	internal float[] liftIndexNeg;
	internal float[] liftDataNeg;
	internal float[] dragIndexNeg;
	internal float[] dragDataNeg;

	internal float[] wk;
	/// <summary>
	/// 0, 1 and 2 select the built-in NACA-0009, -0012 and -0015 tables, and 3 selects the custom
	/// 0–180° tables; readAirfoils sets it and both compute methods read it.
	/// </summary>
	private int airfoilIndex;

	/// <summary>
	/// Each index array lists ascending angles from 0 to 90 degrees, and its data array holds one
	/// coefficient per angle, so every pair has equal length.
	/// </summary>
	internal static float[] liftIndex09={0,5,10,16,20,25,30,45,50,60,80,90};			  
	internal static float[] liftData09={0,0.49f,0.8f,0.7f,0.75f,0.85f,1,1.1f,1.05f,0.9f,0.35f,0}; 

	internal static float[] liftIndex12={0,5,10,12,14,15,17,20,35,40,55,60,90}; 
	internal static float[] liftData12={0,0.54f,0.95f,1.1f,0.63f,0.62f,0.61f,0.65f,1.05f,1.1f,1.0f,0.9f,0};

	internal static float[] liftIndex15={0,5,10,14,16,20,22,35,40,45,50,60,90};
	internal static float[] liftData15={0,0.5f,1,1.1f,0.6f,0.61f,0.63f,0.9f,1.05f,1.06f,1.02f,0.65f,0}; 

	internal static float[] dragIndex09={0,10,11,20,25,30,50,60,70,80,90};
	internal static float[] dragData09={0,0.02f,0.11f,0.3f,0.4f,0.6f,1.3f,1.5f,1.7f,1.8f,1.81f};

	internal static float[] dragIndex12={0,12,14,20,25,60,70,80,90};
	internal static float[] dragData12={0,0.01f,0.15f,0.3f,0.4f,1.55f,1.7f,1.8f,1.85f};

	internal static float[] dragIndex15={0,10,12,15,17,20,25,50,65,75,90};
	internal static float[] dragData15={0,0.01f,0.04f,0.1f,0.2f,0.29f,0.4f,1.3f,1.6f,1.8f,1.9f};

	/// <summary>
	/// Holds the table pair chosen by the latest lookup; because it is static, the choice is shared
	/// by every Airfoil instance.
	/// </summary>
	internal static float[] lInd=liftIndex09;
	internal static float[] lData=liftData09;

	/// <summary>
	/// Default tables for index 3 until a valid custom table replaces them; entries past 90° mirror
	/// the first half, so 100° gives the same lift as 80°.
	/// </summary>
	internal float[] customLiftIndex180Pos={0,5,10,16,20,25,30,45,50,60,80,90,100,120,130,135,150,155,160,164,170,175,180};
	internal float[] customLiftData180Pos={0,0.49f,0.8f,0.7f,0.75f,0.85f,1,1.1f,1.05f,0.9f,0.35f,0,
		                                         0.35f,0.9f,1.05f,1.1f,1,0.85f,0.75f,0.7f,0.8f,0.49f,0};

	internal float[] customDragIndex180Pos={0,10,11,20,25,30,50,60,70,80,90,100,110,120,130,150,155,160,169,170,180};
	internal float[] customDragData180Pos={0,0.02f,0.11f,0.3f,0.4f,0.6f,1.3f,1.5f,1.7f,1.8f,1.81f,
		                                         1.8f,1.7f,1.5f,1.3f,0.6f,0.4f,0.3f,0.11f,0.02f,0};

	internal float[] customLiftIndex180Neg={0,5,10,16,20,25,30,45,50,60,80,90,100,120,130,135,150,155,160,164,170,175,180};
	internal float[] customLiftData180Neg={0,0.49f,0.8f,0.7f,0.75f,0.85f,1,1.1f,1.05f,0.9f,0.35f,0,
		                                         0.35f,0.9f,1.05f,1.1f,1,0.85f,0.75f,0.7f,0.8f,0.49f,0};

	internal float[] customDragIndex180Neg={0,10,11,20,25,30,50,60,70,80,90,100,110,120,130,150,155,160,169,170,180};
	internal float[] customDragData180Neg={0,0.02f,0.11f,0.3f,0.4f,0.6f,1.3f,1.5f,1.7f,1.8f,1.81f,
		                                          1.8f,1.7f,1.5f,1.3f,0.6f,0.4f,0.3f,0.11f,0.02f,0};

	/// <summary>
	/// Known names only set airfoilIndex; any other name sets 3 and reads path+name+".txt", so with
	/// path "/data/" and name "MyFoil" it opens "/data/MyFoil.txt".
	/// </summary>
	public void readAirfoils(string path, string name)
	{
		try
		{
			string fname=string.Empty;
			if (name=="NACA-0009") 
			{
				airfoilIndex=0;
			}
			else if (name=="NACA-0012") 
			{
				airfoilIndex=1;
			}
			else if (name=="NACA-0015") 
			{
				airfoilIndex=2;
			}
			else 
			{
				airfoilIndex=3;
				fname=path+name+".txt";
			}
			if (airfoilIndex==3)
			{
				string[] lines=System.IO.File.ReadAllLines(fname);

				if (lines==null)
				{
					airfoilIndex=1;
					return;
				}

				int linenum=0;
				for (int i=0; i<lines.Length; i++)
				{
					string line=lines[i];		
					// Lines of two characters or fewer and lines starting with // are skipped; the
					// first eight remaining lines fill the tables and any later ones are ignored.
					if (line.Length>2)
					{
						if (!(line.Substring(0,2).Equals("//")))
						{
							linenum++;
							if (linenum==1) liftIndexPos=loadNumbers(linenum,line);
							if (linenum==2) liftDataPos=loadNumbers(linenum,line);
							if (linenum==3) dragIndexPos=loadNumbers(linenum,line);
							if (linenum==4) dragDataPos=loadNumbers(linenum,line);																				
							if (linenum==5) liftIndexNeg=loadNumbers(linenum,line);
							if (linenum==6) liftDataNeg=loadNumbers(linenum,line);
							if (linenum==7) dragIndexNeg=loadNumbers(linenum,line);
							if (linenum==8) dragDataNeg=loadNumbers(linenum,line);							
						}
					}
				}
			}
		}
		catch (Exception e)
		{
			// Any read or parse exception falls back to the NACA-0012 tables.
			airfoilIndex=1;
			Debug.Log(e.Message);
		}	

		// Also runs for built-in names; a null pair makes its setter do nothing, so the defaults
		// stay.
		setCustomLift180Pos(liftIndexPos,liftDataPos);
		setCustomDrag180Pos(dragIndexPos,dragDataPos);
		setCustomLift180Neg(liftIndexNeg,liftDataNeg);
		setCustomDrag180Neg(dragIndexNeg,dragDataNeg);

		Debug.Log("SimWing: readAirfoil data ended");
	}

	/// <summary>
	/// Validates the pair, then copies it into fresh arrays so later changes to the caller's arrays
	/// do not reach the table; a rejected pair leaves the current table unchanged.
	/// </summary>
	public void setCustomLift180Pos(float[] f1, float[] f2)
	{				
		if (f1!=null && f2!=null) 
		{
			checkNumbers(ref f1,ref f2);
			if (f1 == null)	return;
			if (f2 == null)	return;

			customLiftIndex180Pos=new float[f1.Length];
			customLiftData180Pos=new float[f1.Length];
			for (int i=0; i<f1.Length; i++) 
			{
				customLiftIndex180Pos[i]=f1[i];
				customLiftData180Pos[i]=f2[i];
			}
		}
	}

	public void setCustomDrag180Pos(float[] f1, float[] f2)
	{
		if (f1 != null && f2!=null)
		{
			checkNumbers(ref f1,ref f2);
			if (f1 == null)	return;
			if (f2 == null)	return;

			customDragIndex180Pos=new float[f1.Length];
			customDragData180Pos=new float[f1.Length];
			for (int i=0; i<f1.Length; i++) 
			{
				customDragIndex180Pos[i]=f1[i];
				customDragData180Pos[i]=f2[i];
			}
		}
	}

	public void setCustomLift180Neg(float[] f1, float[] f2)
	{				
		if (f1!=null && f2!=null) 
		{
			// Negates the caller's arrays in place, so liftIndexNeg and liftDataNeg hold negated
			// values afterwards, and checkNumbers tests the negated angles.
			for (int i=0; i<f1.Length && i<f2.Length; i++) 
			{
				f1[i]=-f1[i];
				f2[i]=-f2[i];
			}
			checkNumbers(ref f1,ref f2);
			if (f1 == null)	return;
			if (f2 == null)	return;

			customLiftIndex180Neg=new float[f1.Length];
			customLiftData180Neg=new float[f1.Length];
			for (int i=0; i<f1.Length; i++) 
			{
				customLiftIndex180Neg[i]=f1[i];
				customLiftData180Neg[i]=f2[i];
			}
		}
	}

	public void setCustomDrag180Neg(float[] f1, float[] f2)
	{
		if (f1 != null && f2!=null)
		{
			// Only the angle entries are negated; drag values keep their sign.
			for (int i=0; i<f1.Length; i++) 
			{
				f1[i]=-f1[i];
			}
			checkNumbers(ref f1,ref f2);
			if (f1 == null)	return;
			if (f2 == null)	return;

			customDragIndex180Neg=new float[f1.Length];
			customDragData180Neg=new float[f1.Length];
			for (int i=0; i<f1.Length; i++) 
			{
				customDragIndex180Neg[i]=f1[i];
				customDragData180Neg[i]=f2[i];
			}
		}
	}
				

	/// <summary>
	/// Rejects a table by setting both references to null, which the callers test. Accepted tables
	/// have equal lengths, strictly ascending whole-number angles, a first angle of 0 and a last
	/// angle of 180. For example, {0,90,180} with {0,1,0} passes, {0,90.5,180} fails the
	/// whole-number test and {0,90} fails the end test.
	/// </summary>
	private void checkNumbers(ref float[] index, ref float[] data)
	{
		if (index == null)
		{
			data=null;
			return;
		}

		if (data == null)
		{
			index=null;
			return;
		}
			
		if (index.Length!=data.Length)
		{
			index=null;
			data=null;
			return;
		}

		for (int i=0; i<index.Length; i++)
		{
			if (i<index.Length-1)
			{
				if (index[i]>=index[i+1])
				{
					index=null;
					data=null;
					return;
				}
				// Casting to int and back detects a fractional angle: 12.5 becomes 12, which
				// differs from 12.5.
				int ii=(int) index[i];
				float f=ii;
				if (f!=index[i])
				{
					index=null;
					data=null;
					return;
				}
			}
		}

		if (index[0]!=0 || index[index.Length-1]!=180)	
		{
			index=null;
			data=null;
			return;
		}
	}

	/// <summary>
	/// Splits on spaces, dropping empty entries, and parses with the invariant culture so a dot is
	/// the decimal separator. A bad token logs the line and the 1-based token position and returns
	/// null, so the setters keep their defaults.
	/// </summary>
	internal virtual float[] loadNumbers(int linenum, string s)
	{
		float[] f=null;
		System.Collections.ArrayList vs=new System.Collections.ArrayList();
		char[] cs={' '};
		string[] ss=s.Split(cs,StringSplitOptions.RemoveEmptyEntries);
		f=new float[ss.Length];
		for (int i=0; i<ss.Length; i++)
		{
			try
			{
				f[i]=Single.Parse(ss[i], System.Globalization.CultureInfo.InvariantCulture);
			}
			catch(Exception)
			{
				Debug.Log ("Airfoil: line "+linenum+" incorrect element, number="+(i+1));
				return null;
			}
		}
		return f;
	}

	/// <summary>
	/// Clamps the angle to 0–90° and interpolates between the table points around it. Example, type
	/// 0 at 7°: k=(0.8-0.49)/(10-5)=0.062, so the result is 0.49+2*0.062=0.614. An angle at the
	/// last point returns 0, which is the final lift value of each built-in table.
	/// </summary>
	public float getLiftCoefV3(float angle, int type)
	{
		if (type<0) type=0;
		if (type>3) type=3;

		if (type==0) {lInd=liftIndex09; lData=liftData09;}
		else if (type==1) {lInd=liftIndex12; lData=liftData12;}
		else if (type==2) {lInd=liftIndex15; lData=liftData15;}

		if (angle<0) angle=0;
		if (angle>90) angle=90;

		float res=0;
		for (int i=0; i<lInd.Length; i++) 
		{
			// The first table angle above the input marks the upper point; since the input is at
			// least 0 and the first angle is 0, i is at least 1 here.
			if (angle<lInd[i]) 
			{
				float dCoef	=lData[i]-lData[i-1];
				float dAngle	=lInd[i]-lInd[i-1];
				float k		=dCoef/dAngle;
				res			=lData[i-1]+(angle-lInd[i-1])*k;
				return res;
			}
		}
		return res;
	}

	/// <summary>
	/// Negative angles read the Neg table at their magnitude and the result is negated; positive
	/// angles read the Pos table, capped at 180°. With the defaults, -20° reads 0.75 and returns
	/// -0.75.
	/// </summary>
	public float getLiftCoefV4(float angle, int type)
	{
		if (type<0) type=0;
		if (type>3) type=3;

		lInd=customLiftIndex180Pos;
		lData=customLiftData180Pos;

		float sign=1;
		if (angle<0) 
		{
			sign=-1;
			angle=-angle;
			lInd=customLiftIndex180Neg;
			lData=customLiftData180Neg;
		}

		if (angle<0) angle=0;
		if (angle>180) angle=180;

		float res=0;
		for (int i=0; i<lInd.Length; i++) 
		{
			if (angle < lInd[i]) 
			{
				float dCoef	=lData[i]-lData[i-1];
				float dAngle	=lInd[i]-lInd[i-1];
				float k		=dCoef/dAngle;
				res=lData[i-1]+(angle-lInd[i-1])*k;
				return res*sign;
			}
		}
		return res*sign;
	}

	/// <summary>
	/// Same interpolation as getLiftCoefV3, but res starts at the last data value, so 90° returns
	/// that value (1.81 for type 0).
	/// </summary>
	public float getDragCoefV3(float angle, int type)
	{
		if (type<0) type=0;
		if (type>3) type=3;

		if (type==0) 
		{
			lInd=dragIndex09;
			lData=dragData09;
			if (angle<0) angle=0;
			if (angle>90) angle=90;
		}
		else if (type==1) 
		{
			lInd=dragIndex12; 
			lData=dragData12;
			if (angle<0) angle=0;
			if (angle>90) angle=90;
		}
		else if (type==2) 
		{
			lInd=dragIndex15; 
			lData=dragData15;
			if (angle<0) angle=0;
			if (angle>90) angle=90;
		}

		float res=lData[lData.Length-1];
		for (int i=0; i<lInd.Length; i++) 
		{
			if (angle<lInd[i]) 
			{
				float dCoef	=lData[i]-lData[i-1];
				float dAngle	=lInd[i]-lInd[i-1];
				float k		=dCoef/dAngle;
				res			=lData[i-1]+(angle-lInd[i-1])*k;
				return res;
			}
		}
		return res;
	}

	/// <summary>
	/// Drag is not negated for negative angles; only the table switches to the Neg pair, read at
	/// the magnitude.
	/// </summary>
	public float getDragCoefV4(float angle, int type)
	{
		if (type<0) type=0;
		if (type>3) type=3;

		lInd=customDragIndex180Pos;
		lData=customDragData180Pos;

		if (angle<0) 
		{
			angle=-angle;
			lInd=customDragIndex180Neg;
			lData=customDragData180Neg;
			if (angle<0) angle=0;
			if (angle>180) angle=180;
		}

		float res=lData[lData.Length-1];
		for (int i=0; i<lInd.Length; i++) 
		{
			if (angle<lInd[i]) 
			{
				float dCoef	=lData[i]-lData[i-1];
				float dAngle	=lInd[i]-lInd[i-1];
				float k		=dCoef/dAngle;
				res			=lData[i-1]+(angle-lInd[i-1])*k;
				return res;
			}
		}
		return res;
	}

	//------------------------------------------------------------
	//	Lift Coefficient given angle in deg
	//
	//------------------------------------------------------------
	public float computeLiftCoef(float alfaDeg)
	{
		int type=airfoilIndex;

		if (type==3)
		{
			return getLiftCoefV4(alfaDeg, type);
		}

		float angle=alfaDeg;
		// Angles beyond ±90° are shifted by 180° so the 0–90° table is reused; the magnitude is
		// looked up, then the original sign is applied. Example, type 0: 120° becomes -60° and
		// returns +0.9, while -150° becomes 30° and returns -1.0.
		if (alfaDeg>90)angle=-180+alfaDeg;
		else if (alfaDeg<-90) angle=180+alfaDeg;

		if (angle<0) angle=-angle;

		float liftCoef=getLiftCoefV3(angle, type);
		if (alfaDeg<0) liftCoef=-liftCoef;

		return liftCoef;
	}

	//------------------------------------------------------------
	//	Drag Coefficient given angle in deg
	//
	//------------------------------------------------------------
	public float computeDragCoef(float angle)
	{
		int type=airfoilIndex;
		
		// Built-in types fold the angle as in computeLiftCoef but keep it positive; type 1 at 170°
		// becomes 10°, giving 10*0.01/12 ≈ 0.0083.
		if (type != 3)
		{
			if (angle>90) angle=-180+angle;
			else if (angle<-90) angle=180+angle;
			
			if (angle<0) angle=-angle;
		}
		
		if (type==0) 
		{
			lInd=dragIndex09; lData=dragData09;
			if (angle<0) angle=0; if (angle>90) angle=90;
		}
		else if (type==1) 
		{
			lInd=dragIndex12; 
			lData=dragData12;
			if (angle<0) angle=0; if (angle>90) angle=90;
		}
		else if (type==2) 
		{
			lInd=dragIndex15; 
			lData=dragData15;
			if (angle<0) angle=0; if (angle>90) angle=90;
		}
		else
		{
			// The custom type reads positive angles from the Pos table and negative angles, at
			// their magnitude, from the Neg table, as getDragCoefV4 does.
			lInd=customDragIndex180Pos;
			lData=customDragData180Pos;

			if (angle<0) 
			{
				angle=-angle;
				lInd=customDragIndex180Neg;
				lData=customDragData180Neg;
				if (angle<0) angle=0;
				if (angle>180) angle=180;
			}
		}

		// Starting at the last data value makes an angle at or above the final table point return
		// that value.
		float res=lData[lData.Length-1];
		for (int i=0; i<lInd.Length; i++) 
		{
			if (angle<lInd[i]) 
			{
				float dCoef	=lData[i]-lData[i-1];
				float dAngle	=lInd[i]-lInd[i-1];
				float k		=dCoef/dAngle;
				res			=lData[i-1]+(angle-lInd[i-1])*k;
				return res;
			}
		}
		
		return res;
	}

	public int getAirfoilIndex()
	{
		return airfoilIndex;
	}
}
