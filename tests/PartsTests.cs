/*
 * Tests the flight parts without a level: ModelParams parsing into ParamsRecords, servos, mixers,
 * gyros and switches fed by a Source part, the motor's rpm and shafts, both AC3D loaders, the Wind
 * presets and the break rules on a flown model. Parts are used in a fixed order: pr is assigned,
 * Start reads it, findControllingPart binds the input, and FixedUpdate advances the part before
 * getControlData is read. Record wraps loose lines in a part.p section so each test can write a
 * part's parameters inline.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The rules the flight rests on: params, part wiring and outputs, motor, AC3D files, wind, breaks.
public class PartsTests : Flight
{
	/// <summary>
	/// Returns value times the requested channel, so channel 2 reads twice the value and any fixed
	/// input can be fed.
	/// </summary>
	private class Source : SimPart
	{
		public float value;
		public Source(string t, string n, float v) : base(t, n) { value = v; }
		public override float getControlData(float channel) { return value * channel; }
	}

	/// <summary>
	/// Builds "#begin part.p", the lines and "#end", then returns that section's record, so the
	/// header here must match getComponentPR("part", "p").
	/// </summary>
	private static ParamsRecord Record(params string[] lines)
	{
		ModelParams mp = new ModelParams();
		// The two extra slots hold the header and the #end line.
		string[] all = new string[lines.Length + 2];
		all[0] = "#begin part.p";
		lines.CopyTo(all, 1);
		all[all.Length - 1] = "#end";
		mp.loadParams(all);
		return mp.getComponentPR("part", "p");
	}

	[Fact]
	public void ParamsKeepSectionsSkipCommentsNumberBreakPartsAndClampIndices()
	{
		ModelParams mp = new ModelParams();
		Assert.Equal(0f, mp.loadParams(new[] {
			"// a comment", "outside 1", "#begin params", "title Heli // the name", "breakPart a 1", "breakPart b 20",
			"#end", "#begin servo.s1", "list 1 2 3", "list 9", "#end", "#begin nodot", "x 1", "#end" }));
		Assert.Equal("Heli", mp.getParamVal("params", "params", "title"));
		Assert.Equal("a", mp.getParamVal("params", "params", "breakPart0"));
		Assert.Equal(20f, mp.getParamNum("params", "params", "breakPart1", 1));
		// ModelParams clamps index 5 to the last value, 3, which also shows that the later "list
		// 9" did not replace "list 1 2 3".
		Assert.Equal(3f, mp.getParamNum("servo", "s1", "list", 5));
		ParamsRecord pr = mp.getComponentPR("servo", "s1");
		// The record does not clamp: the same index gives P_ERR, or the supplied default 7 in the
		// overload that takes one.
		Assert.Equal(ParamsRecord.P_ERR, pr.getParamNum("list", 5));
		Assert.Equal(7f, pr.getParamNum(7f, "list", 5));
		Assert.Equal(new Vector3(1, 2, 3), pr.getParamVect(Vector3.zero, "list", 4));
		// A section header without a dot stores no component, and the key read before any #begin
		// is dropped.
		Assert.Null(mp.getComponentNames("nodot"));
		Assert.Null(mp.getParamVal("params", "params", "outside"));
		System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
		// de-DE uses a comma as the decimal separator, so this checks that "0.5" is still parsed
		// with a point.
		System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			mp.loadParams(new[] { "#begin rotor.r", "coef 0.5 1.5 2.5", "#end" });
			Assert.Equal(0.5f, mp.getParamNum("rotor", "r", "coef"));
			Assert.Equal(new Vector3(0.5f, 1.5f, 2.5f), mp.getComponentPR("rotor", "r").getParamVect(Vector3.zero, "coef", 0));
		}
		finally
		{
			// The culture is restored in finally so that a failing assertion does not leave it
			// changed for later tests.
			System.Threading.Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	[Fact]
	public void PartsFindTheirInputByNameAndType()
	{
		SimServo servo = new SimServo("servo", "s");
		servo.pr = Record("inputName rx", "inputType receiver", "inputChanel 1", "servoLinkRatio 1", "servoLinkTrim 0", "servoType 6");
		servo.Start();
		// One source matches only the name and the other only the type, so the servo binds to
		// neither and outputs 0.
		servo.findControllingPart(new SimPart[] { new Source("transmiter", "rx", 0.9f), new Source("receiver", "other", -0.9f) });
		servo.FixedUpdate(0.02f);
		Assert.Equal(0f, servo.getControlData(1));
		servo.findControllingPart(new SimPart[] { new Source("receiver", "rx", 0.5f) });
		servo.FixedUpdate(0.02f);
		Assert.Equal(0.5f, servo.getControlData(1));
	}

	[Fact]
	public void ServoMixerGyroAndSwitchOutputs()
	{
		SimServo servo = new SimServo("servo", "s");
		servo.pr = Record("inputName a", "inputType t", "inputChanel 1", "servoLinkRatio 2", "servoLinkTrim 0.5", "servoSpeed 0.1");
		servo.Start();
		servo.findControllingPart(new SimPart[] { new Source("t", "a", 1f) });
		servo.FixedUpdate(0.02f);
		// One 0.02 s step against servoSpeed 0.1 covers 0.2 of the travel, so the output is 2 ×
		// 0.2 + trim 0.5 = 0.9.
		Assert.Equal(2f * 0.2f + 0.5f, servo.getControlData(1), 4);
		// Ten more steps reach full travel: 2 × 1 + 0.5 = 2.5.
		for (int i = 0; i < 10; i++) servo.FixedUpdate(0.02f);
		Assert.Equal(2.5f, servo.getControlData(2), 4);   // raw on channel 2
		Assert.Equal(1f, servo.getControlData(1));        // clamped on channel 1
		Assert.Equal(0f, servo.getControlData(3));        // start value on others

		SimMixer mix = new SimMixer("mixer", "m");
		// Input b is weighted by linkRatio2: 0.6 + 0.5 × 0.4 = 0.8.
		mix.pr = Record("input1Name a", "input1Type t", "input2Name b", "input2Type t", "linkRatio2 0.5");
		mix.Start();
		mix.findControllingPart(new SimPart[] { new Source("t", "a", 0.6f), new Source("t", "b", 0.4f) });
		mix.FixedUpdate(0.02f);
		Assert.Equal(0.8f, mix.getControlData(1), 4);
		// Start alone switches to controlMode 3 and keeps the earlier binding, so the output is
		// read without a FixedUpdate.
		mix.pr = Record("input1Name a", "input1Type t", "input2Name b", "input2Type t", "linkRatio2 0.5", "controlMode 3");
		mix.Start();
		Assert.Equal(0.6f * (0.5f + 0.5f * 0.7f), mix.getControlData(1), 4);
		// speed mode: 5 m/s is 11.18 mph, on a 0..20 mph range
		mix.pr = Record("controlMode 1", "mode1HighSpeedMPH 20", "mode1LinkRatio 1");
		mix.Start();
		// Speed mode reads the body's velocity through mctx, so a ModelControl with a Rigidbody is
		// attached after Start.
		mix.mctx = new GameObject().AddComponent<ModelControl>();
		mix.mctx.body = mix.mctx.gameObject.AddComponent<Rigidbody>();
		mix.mctx.body.velocity = new Vector3(5, 0, 0);
		// 11.18 / 10 − 1 ≈ 0.118, which maps the 0..20 mph range onto −1..1.
		Assert.Equal(5f * 2.2369f / 10f - 1f, mix.getControlData(1), 4);

		SimGyro gyro = new SimGyro("gyro", "g");
		gyro.pr = Record("input1Name a", "input1Type t", "gyroControlGain 1", "gyroRateGain 0", "gyroHeadingHoldGain 0", "reverseDirection 1");
		gyro.mctx = new GameObject().AddComponent<ModelControl>();
		gyro.Start();
		gyro.findControllingPart(new SimPart[] { new Source("t", "a", 1f) });
		gyro.FixedUpdate(0.02f);
		// A full input of 1 reads −0.33 with reverseDirection set, and channel 2 reads 0.
		Assert.Equal(-0.33f, gyro.getControlData(1), 4);
		Assert.Equal(0f, gyro.getControlData(2));

		SimSwitch sw = new SimSwitch("switch", "w");
		sw.pr = Record("inputName a", "inputType t", "servoLinkRatio 0.5");
		sw.Start();
		Source src = new Source("t", "a", 0.2f);        // read on channel 2: 0.4
		sw.findControllingPart(new SimPart[] { src });
		sw.FixedUpdate(0.02f);
		// An input of 0.2 leaves the switch at 0 and 0.3 turns it to 1, so its threshold lies
		// between them.
		Assert.Equal(0f, sw.getControlData(1));
		src.value = 0.3f;
		sw.FixedUpdate(0.02f);
		Assert.Equal(1f, sw.getControlData(1));
		// inverted −1 turns the same 0.3 input back to 0, using the binding kept from before.
		sw.pr = Record("inputName a", "inputType t", "servoLinkRatio 0.5", "inverted -1");
		sw.Start();
		sw.FixedUpdate(0.02f);
		Assert.Equal(0f, sw.getControlData(1));
	}

	[Fact]
	public void TheMotorGovernsItsRpmByThrottleAndTheShaftsTurnByTheirGearRatio()
	{
		SimMotor motor = new SimMotor("motor", "e");
		motor.pr = Record("inputThrotName a", "inputThrotType t", "inputThrotChanel 1", "maxRPM 3000", "powerCurveWatts 0 600 1000 1300 1500 1500", "driveshaft2GearRatio 4");
		motor.Start();
		Source throttle = new Source("t", "a", 0f);        // half throttle
		motor.findControllingPart(new SimPart[] { throttle });
		float rpm = 0;
		// 500 steps of 0.02 s is ten simulated seconds for the rpm to settle under the load passed
		// to getDrifeshaftRPM.
		for (int i = 0; i < 500; i++)
		{
			motor.FixedUpdate(0.02f);
			rpm = motor.getDrifeshaftRPM(1, 0.004f, 0.5f, 0.02f);
		}
		// An input of 0 reads as throttle position 0.5, so inputs of −1..1 become 0..1.
		Assert.Equal(0.5f, motor.getThrotPos());
		Assert.InRange(rpm, 1400f, 1600f);
		// Shaft 2 turns four times as fast as shaft 1, following driveshaft2GearRatio 4.
		Assert.Equal(4f * rpm, motor.getDrifeshaftRPM(2), 0);
		throttle.value = -1f;
		for (int i = 0; i < 500; i++)
		{
			motor.FixedUpdate(0.02f);
			rpm = motor.getDrifeshaftRPM(1, 0.004f, 0.5f, 0.02f);
		}
		Assert.True(rpm < 200f);
		Assert.Equal(0f, motor.getTorque(1));              // one-way shaft below 10% throttle

		// no curve, or one too long to read, runs on the default curve; a load on the 4:1 shaft
		// weighs 16 times its inertia
		string[] lines = { "powerCurveWatts 0 90 120 150 150 140", "debug 0",
			"powerCurveWatts" + new System.Text.StringBuilder().Insert(0, " 1500", 120), "driveshaft2GearRatio 4" };
		float[] rpms = new float[lines.Length];
		for (int k = 0; k < lines.Length; k++)
		{
			SimMotor m = new SimMotor("motor", "e");
			m.pr = Record("inputThrotName a", "inputThrotType t", "maxRPM 3000", lines[k]);
			m.Start();
			m.findControllingPart(new SimPart[] { new Source("t", "a", 1f) });
			for (int i = 0; i < 20; i++)
			{
				m.FixedUpdate(0.02f);
				// At 4:1, a load of 0.001 on shaft 2 weighs like 16 × 0.001 = 0.016 on shaft 1, so
				// all four motors should reach the same rpm.
				rpms[k] = k < 3 ? m.getDrifeshaftRPM(1, 0.016f, 0f, 0.02f) : m.getDrifeshaftRPM(2, 0.001f, 0f, 0.02f) / 4;
			}
		}
		Assert.InRange(rpms[0], 100f, 1000f);
		// The match is rounded to whole rpm.
		for (int k = 1; k < lines.Length; k++) Assert.Equal(rpms[0], rpms[k], 0);
	}

	[Fact]
	public void Ac3dFilesGiveMaterialsSplitQuadsNestedKidsAndLeftHandedCoordinates()
	{
		string dir = data + "/ac/";
		Directory.CreateDirectory(dir);
		// The quad uses material 1 on a rotated, offset object inside the Wing_rot group, and the
		// two-reference SURF 0x22 is a line surface on material 0.
		File.WriteAllLines(dir + "m.ac", new[] {
			"AC3Db",
			"MATERIAL \"red\" rgb 1 0 0  amb 0.2 0 0  emis 0 0 0  spec 0.5 0.5 0.5  shi 20  trans 0",
			"MATERIAL \"blue\" rgb 0 0 0.5  amb 0 0 0.2  emis 0 0 0  spec 0 0 0  shi 5  trans 0",
			"OBJECT world", "kids 1",
			"OBJECT group", "name \"Wing_rot\"", "kids 1",
			"OBJECT poly", "name \"wing\"", "rot 1 0 0 0 0 -1 0 1 0", "loc 0 1 2", "numvert 4", "0 0 0", "1 0 0", "1 0 1", "0 0 1",
			"numsurf 2", "SURF 0x10", "mat 1", "refs 4", "0 0 0", "1 1 0", "2 1 1", "3 0 1",
			"SURF 0x22", "mat 0", "refs 2", "0 0 0", "1 0 0", "kids 0" });
		// The file is parsed first through ModelLoader with an explicit folder, and below through
		// AC3DLoader by file name from the working directory.
		AC3DModelCheck(new ModelLoader().parseAC3D(dir, "m.ac"));
		string cwd = Directory.GetCurrentDirectory();
		System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
		try
		{
			Directory.SetCurrentDirectory(dir);
			// The second load runs under de-DE to check that the file's decimal points are read
			// regardless of culture.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			com.evnero.loaders.ac3d.AC3DModel here = new com.evnero.loaders.ac3d.AC3DLoader().load("m.ac");
			Assert.Equal("m", here.modelName);
			AC3DModelCheck(here);
		}
		finally
		{
			// Restores the working directory and culture even when a check fails.
			Directory.SetCurrentDirectory(cwd);
			System.Threading.Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	/// <summary>
	/// Both loaders must pass these same checks.
	/// </summary>
	private static void AC3DModelCheck(com.evnero.loaders.ac3d.AC3DModel m)
	{
		GameObject root = m.createGameObject();
		// ht maps object names to the created GameObjects, and the wing must sit under the child
		// named Wing_rot.
		GameObject wing = (GameObject)m.ht["wing"];
		Assert.Same(wing, root.transform.Find("Wing_rot/wing").gameObject);
		Mesh mesh = wing.GetComponent<MeshFilter>().sharedMesh;
		// The quad splits into two triangles, 6 indices, and the line surface adds none.
		Assert.Equal(6, mesh.triangles.Length);
		// Vertex (1, 0, 1) comes out as (1, 0, −1) because z is negated for the left-handed frame.
		Assert.Contains(new Vector3(1, 0, -1), mesh.vertices);
		// loc and rot are converted in the same way, so local (1, 0, −1) lands at world (1, 0, −2)
		// and up points to (0, 0, −1).
		Assert.True(Vector3.Distance(new Vector3(1, 0, -2), wing.transform.TransformPoint(new Vector3(1, 0, -1))) < 1e-5f);
		Assert.True(Vector3.Distance(new Vector3(0, 0, -1), wing.transform.up) < 1e-5f);
		// The surface uses material 1, so the colour is its rgb 0 0 0.5 with alpha 0.
		Assert.Equal(new Color(0, 0, 0.5f, 0), wing.renderer.sharedMaterial.GetColor("_Color"));
	}

	[Fact]
	public void WindPresetsBlowAlongTheirDirectionAndTheMaskWeakensItNearTheGround()
	{
		Wind w = new Wind(null);
		w.calcWind(0.02f);
		Assert.Equal(Vector3.zero, w.getWindVect(Vector3.one));
		w.windScriptName = "TreeLine";
		// loadFlag 1 makes the next calcWind load the preset named in windScriptName.
		w.loadFlag = 1;
		w.calcWind(0.02f);
		// TreeLine weakens the wind near the ground: at 1 m it is under half of its strength at 20
		// m.
		Assert.True(w.getWindVect(new Vector3(0, 1, 0)).magnitude < 0.5f * w.getWindVect(new Vector3(0, 20, 0)).magnitude);
		w.windScriptName = "SteadyWind";
		w.loadFlag = 1;
		w.calcWind(0.02f);
		Vector3 east = w.getWindVect(new Vector3(0, 5, 0));
		// windDir and windCoef take effect at the next getWindVect with no new calcWind: a 90
		// turns the horizontal wind by 90 degrees, and a coefficient of 2 doubles its size.
		w.windDir = 90;
		Vector3 turned = w.getWindVect(new Vector3(0, 5, 0));
		Assert.Equal(90f, Vector3.Angle(new Vector3(east.x, 0, east.z), new Vector3(turned.x, 0, turned.z)), 0);
		w.windCoef = 2;
		Assert.Equal(2f * turned.magnitude, w.getWindVect(new Vector3(0, 5, 0)).magnitude, 2);
	}

	[Fact]
	public void BreakPartsBreakByTheirKindAndSpeed()
	{
		Fly("frames 5");
		Transform tail = model.transform.Find("body/tail");
		Run("collide tail FloorCube 8");            // 8/4 m/s down: within the tail's limit
		Assert.Same(model.transform.Find("body"), tail.parent);
		Run("collide tail FloorCube 14");           // 14/4 is over 3: the tail breaks off
		Assert.Null(tail.parent);
		// A tail that breaks off does not by itself set modelCrash.
		ModelControl mc = model.GetComponent<ModelControl>();
		Assert.Equal(0f, mc.modelCrash);
		// A tail-blade hit marks only the tail rotor, while a main-blade hit also raises
		// modelCrash.
		Run("collide tailblade FloorCube 1");
		Assert.Equal(1f, mc.tailRotorCrash);
		Assert.Equal(0f, mc.modelCrash);
		Run("collide mainblade1 FloorCube 1");
		Assert.Equal(1f, mc.mainRotorCrash);
		Assert.True(mc.modelCrash > 0f);
	}
}
