// One element of a wind curve: a value that varies along a distance x and,
// as update() advances its phase, in time. Wind.cs sums the elements of a
// curve list. Also reads wind scripts (the wind presets) into a WindScript.
//
// Value of an element:
//   a = 2*PI*x/wavelength + phase        (wavelength 0: a = phase, constant along x)
//   value = offset + amplitude * shape(a)
// Shapes:
//   sine  sin(a)                                  -1..1
//   gust  ((1 + sin(a)) / 2)^4, short peaks       0..1
//   ramp  smoothstep of a/(2*PI) clamped to 0..1  0 at x = 0, 1 from x = wavelength on
//         (with phase 0; not periodic)
// update(dt) advances the phase by 2*PI*speed*dt (speed in cycles per second).
// A spatial pattern drifts along -x at wavelength*speed m/s, so a negative speed
// of -windSpeed/wavelength carries it downwind with a wind blowing along +x.
//
// Wind script: the text asset wind/NAME (Assets/Resources/wind/NAME.txt), one
// entry a line, "//" starts a comment anywhere on a line, keys are not case
// sensitive, numbers use a '.' decimal point, angles are in degrees.
//   name TEXT              display name (default: the asset's name)
//   desc TEXT              one description line; repeat for more lines
//   def                    starts a wind definition (WindDef); a script without
//                          one has no wind (winDef empty). Def keys before the
//                          first def start one.
//   speed F                winGenSpeed, m/s (default 1); wind speed along the
//                          def's +x = speed * sum of the gen curves at x = 0
//   rot X Y Z              windRotVec, degrees about x, y, z (stored in radians):
//                          turns the def's wind (and its mask axes)
//   pos X Y Z              windPos, m: origin of the def's mask axes
//   distScale F            winDistScale (default 1)
//   verClip F              winVerClip: the sum of the ver curves, clipped to
//                          +-verClip, maps to +-verDeg (0, the default: no ver)
//   verDeg F               winVerDeg: vertical wind angle at full clip, degrees
//   horClip F              winHorClip: the same for the hor curves ...
//   horDeg F               winHorDeg: ... and the horizontal wind angle
//   gen CURVE              adds a winGen curve, read at x = 0 so it varies in
//                          time only (a def without one: constant 1)
//   dist CURVE             adds a winDist curve, along z: shifts the x at which
//                          ver and hor are read by distScale * their sum
//   ver CURVE              adds a winVer curve, along x
//   hor CURVE              adds a winHor curve, along x
//   maskX CURVE            winMask[0], along the def's own x (after pos and rot)
//   maskY CURVE            winMask[1], along y
//   maskZ CURVE            winMask[2], along z. Masks multiply the speed; a
//                          missing one is constant 1; a repeated one replaces.
// CURVE: SHAPE OFFSET [AMPLITUDE [WAVELENGTH [SPEED [PHASE]]]]   (missing: 0)
//   e.g. "gen gust 0 0.5 0 0.1" adds 0..0.5 in gusts about every 10 s.

using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class WindCurve {

	public static String windPath = "wind";

	private const int SHAPE_SINE = 0;
	private const int SHAPE_GUST = 1;
	private const int SHAPE_RAMP = 2;
	private const double TWO_PI = 2.0 * Math.PI;
	private const float DEG = 0.017453292f;

	// The keys of a def: numbers first, then curves.
	private static readonly String[] DEF_KEYS = { "speed", "rot", "pos", "distscale", "verclip", "verdeg", "horclip", "hordeg",
		"gen", "dist", "ver", "hor", "maskx", "masky", "maskz" };
	private const int FIRST_CURVE_KEY = 8;

	private int shape = SHAPE_SINE;
	private float offset = 0f;
	private float amplitude = 0f;
	private float wavelength = 0f;
	private float speed = 0f;
	private double phase = 0.0;

	public void update(float dt) {
		phase = phase + TWO_PI * speed * dt;
	}

	public float getValue(float x) {
		double a = phase;
		if ( wavelength != 0 ) {
			a = a + TWO_PI * x / wavelength;
		}
		double s;
		if ( shape == SHAPE_GUST ) {
			s = ( 1.0 + Math.Sin(a) ) * 0.5;
			s = s * s;
			s = s * s;
		}
		else if ( shape == SHAPE_RAMP ) {
			s = a / TWO_PI;
			if ( s < 0 ) { s = 0; }
			if ( s > 1 ) { s = 1; }
			s = s * s * ( 3.0 - 2.0 * s );
		}
		else {
			s = Math.Sin(a);
		}
		return (float)( offset + amplitude * s );
	}

	/// <summary>
	/// Reads the wind script path/name; null when the asset is missing.
	/// </summary>
	public static WindScript loadScript(String path, String name) {
		TextAsset ta = Resources.Load(path + "/" + name, typeof(TextAsset)) as TextAsset;
		if ( ta == null ) {
			return null;
		}
		return parseScript(ta.text, name);
	}

	// A def being read, with its curve lists.
	private class DefReader {
		internal WindDef def = new WindDef();
		internal List<WindCurve> gen = new List<WindCurve>();
		internal List<WindCurve> dist = new List<WindCurve>();
		internal List<WindCurve> ver = new List<WindCurve>();
		internal List<WindCurve> hor = new List<WindCurve>();
		internal WindCurve[] mask = new WindCurve[3];
	}

	private static WindScript parseScript(String text, String name) {
		WindScript ws = new WindScript();
		ws.name = name;
		List<String> desc = new List<String>();
		List<DefReader> defs = new List<DefReader>();
		DefReader cur = null;

		String[] lines = text.Split('\n');
		for ( int ii = 0; ii < lines.Length; ii++ ) {
			String line = lines[ii];
			int c = line.IndexOf("//");
			if ( c >= 0 ) {
				line = line.Substring(0, c);
			}
			line = line.Trim();
			if ( line.Length == 0 ) {
				continue;
			}
			String key = line;
			String rest = "";
			int sp = indexOfSpace(line);
			if ( sp > 0 ) {
				key = line.Substring(0, sp);
				rest = line.Substring(sp).Trim();
			}
			key = key.ToLowerInvariant();

			if ( key == "name" ) {
				ws.name = rest;
				continue;
			}
			if ( key == "desc" ) {
				desc.Add(rest);
				continue;
			}
			if ( key == "def" ) {
				cur = new DefReader();
				defs.Add(cur);
				continue;
			}
			if ( cur == null ) {
				cur = new DefReader();
				defs.Add(cur);
			}
			float[] v = parseNumbers(rest, Array.IndexOf(DEF_KEYS, key) >= FIRST_CURVE_KEY ? 1 : 0);
			WindDef d = cur.def;
			switch ( key ) {
			case "speed": d.winGenSpeed = v[0]; break;
			case "rot": d.windRotVec = new Vector3(v[0] * DEG, v[1] * DEG, v[2] * DEG); break;
			case "pos": d.windPos = new Vector3(v[0], v[1], v[2]); break;
			case "distscale": d.winDistScale = v[0]; break;
			case "verclip": d.winVerClip = v[0]; break;
			case "verdeg": d.winVerDeg = v[0]; break;
			case "horclip": d.winHorClip = v[0]; break;
			case "hordeg": d.winHorDeg = v[0]; break;
			case "gen": cur.gen.Add(makeCurve(rest, v)); break;
			case "dist": cur.dist.Add(makeCurve(rest, v)); break;
			case "ver": cur.ver.Add(makeCurve(rest, v)); break;
			case "hor": cur.hor.Add(makeCurve(rest, v)); break;
			case "maskx": cur.mask[0] = makeCurve(rest, v); break;
			case "masky": cur.mask[1] = makeCurve(rest, v); break;
			case "maskz": cur.mask[2] = makeCurve(rest, v); break;
			}
		}

		ws.description = desc.ToArray();
		ws.winDef = new WindDef[defs.Count];
		for ( int ii = 0; ii < defs.Count; ii++ ) {
			ws.winDef[ii] = finishDef(defs[ii]);
		}
		return ws;
	}

	private static WindDef finishDef(DefReader r) {
		WindDef d = r.def;
		if ( r.gen.Count == 0 ) {
			r.gen.Add(constant(1f));
		}
		d.winGen = r.gen.ToArray();
		d.winDist = r.dist.ToArray();
		d.winVer = r.ver.ToArray();
		d.winHor = r.hor.ToArray();
		int n = 0;
		for ( int ii = 0; ii < 3; ii++ ) {
			if ( r.mask[ii] != null ) {
				n = ii + 1;
			}
		}
		d.winMask = new WindCurve[n];
		for ( int ii = 0; ii < n; ii++ ) {
			d.winMask[ii] = r.mask[ii] != null ? r.mask[ii] : constant(1f);
		}
		return d;
	}

	private static WindCurve constant(float value) {
		WindCurve wc = new WindCurve();
		wc.offset = value;
		return wc;
	}

	// CURVE: SHAPE OFFSET [AMPLITUDE [WAVELENGTH [SPEED [PHASE]]]]; v holds the numbers.
	private static WindCurve makeCurve(String rest, float[] v) {
		WindCurve wc = new WindCurve();
		int sp = indexOfSpace(rest);
		String shape = ( sp > 0 ? rest.Substring(0, sp) : rest ).ToLowerInvariant();
		if ( shape == "gust" ) { wc.shape = SHAPE_GUST; }
		if ( shape == "ramp" ) { wc.shape = SHAPE_RAMP; }
		wc.offset = v[0];
		if ( v.Length > 1 ) { wc.amplitude = v[1]; }
		if ( v.Length > 2 ) { wc.wavelength = v[2]; }
		if ( v.Length > 3 ) { wc.speed = v[3]; }
		if ( v.Length > 4 ) { wc.phase = v[4] * ( Math.PI / 180.0 ); }
		return wc;
	}

	private static int indexOfSpace(String s) {
		for ( int ii = 0; ii < s.Length; ii++ ) {
			if ( Char.IsWhiteSpace(s[ii]) ) {
				return ii;
			}
		}
		return -1;
	}

	// The numbers of rest after skipping its first words.
	private static float[] parseNumbers(String rest, int skip) {
		String[] parts = rest.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		float[] v = new float[parts.Length - skip];
		for ( int ii = skip; ii < parts.Length; ii++ ) {
			v[ii - skip] = float.Parse(parts[ii], CultureInfo.InvariantCulture);
		}
		return v;
	}
}
