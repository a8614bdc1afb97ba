// A wind preset read from a wind script (see WindCurve.cs for the text format):
// its display name and description, and the wind definitions that Wind.cs sums
// into the wind vector at a point. update() moves every curve on in time.

using System;
using UnityEngine;

public class WindScript {

	public String name = "";
	public String[] description = new String[0];

	// The wind definitions; none for a script with no wind.
	public WindDef[] winDef;

	public void update(float dt) {
		for ( int ii = 0; ii < winDef.Length; ii++ ) {
			WindDef d = winDef[ii];
			updateCurves(d.winDist, dt);
			updateCurves(d.winGen, dt);
			updateCurves(d.winVer, dt);
			updateCurves(d.winHor, dt);
			updateCurves(d.winMask, dt);
		}
	}

	private static void updateCurves(WindCurve[] curves, float dt) {
		for ( int ii = 0; ii < curves.Length; ii++ ) {
			curves[ii].update(dt);
		}
	}
}

// One wind definition: a wind along its own +x of winGenSpeed times the sum of
// the winGen curves, turned by windRotVec, tilted and swung by the winVer and
// winHor curves, and scaled by the winMask curves (see Wind.getWindVect).
public class WindDef {

	// Base speed, m/s, times the sum of winGen at x = 0 (0: the def is skipped).
	public float winGenSpeed = 1f;
	// Rotation of the def, radians about x, y and z.
	public Vector3 windRotVec = new Vector3(0f, 0f, 0f);
	// Origin of the def's mask axes.
	public Vector3 windPos = new Vector3(0f, 0f, 0f);

	// Along z: shifts the x at which winVer and winHor are read, times winDistScale.
	public WindCurve[] winDist;
	public float winDistScale = 1f;

	// In time: the speed factor.
	public WindCurve[] winGen;

	// Along x: vertical angle, clipped to +-winVerClip, which maps to +-winVerDeg degrees.
	public WindCurve[] winVer;
	public float winVerClip = 0f;
	public float winVerDeg = 0f;

	// Along x: horizontal angle, clipped to +-winHorClip, which maps to +-winHorDeg degrees.
	public WindCurve[] winHor;
	public float winHorClip = 0f;
	public float winHorDeg = 0f;

	// Speed factors: [0] along x, [1] along y, [2] along z of the def; missing ones are 1.
	public WindCurve[] winMask;
}
