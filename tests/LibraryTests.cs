/*
 * Checks the library pieces that need no level: propeller formulas, airfoil tables, the ground
 * sensor, the params writer, the sky parameter ranges and the threaded job. Each is built and
 * called directly with hand-worked numbers. The airfoil tests write their own table files in a
 * temporary folder and delete it at the end.
 */
using System.IO;
using System.Threading;
using Xunit;

// Propeller formulas, airfoil tables, ground sensor, params writer, sky ranges, threaded job.
public class LibraryTests
{
	[Fact]
	public void PropellerConversionsAndTheirGuards()
	{
		// 9.04° matches atan(5 / (π × 10)), and the reverse conversion gives the 5-inch pitch
		// back.
		Assert.Equal(9.04f, PropCalc.getPitchDegree(10f, 5f), 2);
		Assert.Equal(5f, PropCalc.getPitchInch(10f, PropCalc.getPitchDegree(10f, 5f)), 3);
		// A 5-inch pitch at 10000 rpm is 50000 inches a minute, about 833 inches a second, or
		// 21.17 m/s.
		Assert.Equal(21.17f, PropCalc.getPropSpeedMS(5f, 10000f), 2);
		Assert.Equal(5f, PropCalc.getPropPitchInch(PropCalc.getPropSpeedMS(5f, 10000f), 10000f), 2);
		// At 0 and 0.05 rpm the result is a fixed 1000, with the sign of the speed.
		Assert.Equal(1000f, PropCalc.getPropPitchInch(3f, 0f));
		Assert.Equal(-1000f, PropCalc.getPropPitchInch(-3f, 0.05f));
		Assert.Equal(0f, PropCalc.getTorqueFromHP(1f, -100f));
		// 5252 is the usual constant linking horsepower, rpm and torque in pound-feet.
		Assert.Equal(5252f, PropCalc.getTorqueFromHP(1f, 1f));
		Assert.Equal(1f, PropCalc.getNtFromLb(PropCalc.getLbFromNt(1f)), 5);
		float[] curve = { 0f, 1f, 4f };
		Assert.Equal(0f, PropCalc.getCoefLift(-1f, curve));
		// With the entries read as π/4 apart, 3π/8 lies halfway between 1 and 4, giving 2.5;
		// angles outside the curve take its first or last entry.
		Assert.Equal(2.5f, PropCalc.getCoefLift(3.1415927f * 3f / 8f, curve), 4);
		Assert.Equal(4f, PropCalc.getCoefLift(9f, curve));
	}

	[Fact]
	public void ThrustFollowsRpmSquaredAndReversesWithRotation()
	{
		Airfoil a = new Airfoil();
		a.readAirfoils("", "NACA-0009");
		float t1 = PropCalc.getPropThrustNt(10f, 10f, 5000f, 1f, 0f, a);
		float t2 = PropCalc.getPropThrustNt(10f, 10f, 10000f, 1f, 0f, a);
		Assert.True(t1 > 0f);
		// Doubling the rpm gives four times the thrust, as (10000 / 5000)² = 4.
		Assert.Equal(4f, t2 / t1, 2);
		Assert.True(PropCalc.getPropThrustNt(10f, 10f, -5000f, 1f, 0f, a) < 0f);
		Assert.Equal(-2.1f * 10f * 5f / 90f / 4.4394f * (7.5f / 2f / 12f), PropCalc.getPropTorque(10f, 10f, 100f, 1f, 1f, 5f, a), 4); // windmilling
	}

	[Fact]
	public void AirfoilBuiltInTablesAndCustomFile()
	{
		Airfoil a = new Airfoil();
		a.readAirfoils("", "NACA-0009");
		Assert.Equal(0, a.getAirfoilIndex());
		Assert.Equal(0.8f, a.computeLiftCoef(10f), 4);
		Assert.Equal(-0.8f, a.computeLiftCoef(-10f), 4);
		// An angle of 170° is read as 10° with the flow from behind, so it gives the same 0.8.
		Assert.Equal(0.8f, a.computeLiftCoef(170f), 4);     // flow from behind
		a.readAirfoils("", "NACA-0012");
		Assert.Equal(1.1f, a.computeLiftCoef(12f), 4);

		string dir = Path.Combine(Path.GetTempPath(), "airfoil-" + System.Guid.NewGuid().ToString("N")) + "/";
		Directory.CreateDirectory(dir);
		// The table lines give lift angles, then lift values, then drag angles, then drag values,
		// first for positive and then for negative angles.
		File.WriteAllLines(dir + "flat.txt", new[] {
			"// lift and drag, positive then negative angles",
			"0 90 180", "0 2.5 0", "0 90 180", "0 1 0",
			"0 -90 -180", "0 -2 0", "0 -90 -180", "0 1 0" });
		Airfoil c = new Airfoil();
		System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
		// Under a comma-decimal culture, the 2.5 in the file must still read as two and a half.
		System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // numbers read the same on a comma locale
		try { c.readAirfoils(dir, "flat"); }
		finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
		Assert.Equal(3, c.getAirfoilIndex());
		// The angle 45° is halfway between 0 and 90, so lift is 2.5 / 2 = 1.25, drag is 1 / 2 =
		// 0.5, and negative lift is -2 / 2 = -1.
		Assert.Equal(1.25f, c.computeLiftCoef(45f), 4);
		Assert.Equal(0.5f, c.computeDragCoef(45f), 4);
		Assert.Equal(-1f, c.computeLiftCoef(-45f), 4);
		// a table whose lines differ in count or do not ascend is skipped and the default stays;
		// another wing's airfoil leaves this one's tables as they were
		File.WriteAllLines(dir + "odd.txt", new[] {
			"0 90 180", "0 2", "0 120 90 180", "0 1 1 0",
			"0 -90 -180", "0 -4", "0 -90 -180", "0 3 0" });
		Airfoil odd = new Airfoil();
		odd.readAirfoils(dir, "odd");
		Assert.Equal(1.1f, odd.computeLiftCoef(45f), 4);
		Assert.Equal(1.125f, odd.computeDragCoef(45f), 4);
		Assert.Equal(-1.1f, odd.computeLiftCoef(-45f), 4);
		// The negative drag tables here are well formed, so at -45° drag is 3 / 2 = 1.5, while the
		// three other tables keep the default values.
		Assert.Equal(1.5f, odd.computeDragCoef(-45f), 4);
		// Reading odd left c's own negative drag table as it was, at 0.5.
		Assert.Equal(0.5f, c.computeDragCoef(-45f), 4);

		Airfoil missing = new Airfoil();
		missing.readAirfoils(dir, "none");
		Assert.Equal(1, missing.getAirfoilIndex());          // falls back to NACA-0012
		Directory.Delete(dir, true);
	}

	[Fact]
	public void GroundSensorCountsContactsAndForgetsThemOverTime()
	{
		GroundSensor g = new GroundSensor();
		g.init();
		g.colided();
		g.colided();
		Assert.Equal(2, g.test());
		for (int i = 0; i < 50 * 20; i++) g.test();
		// A thousand calls, twenty seconds at 50 calls a second, wear the two contacts back down
		// to zero.
		Assert.Equal(0, g.test());
	}

	[Fact]
	public void ParamsWriterJoinsPrintsIntoLines()
	{
		CVParamsWriter w = new CVParamsWriter("p");
		w.print("a ");
		w.println("1");
		w.println("b 2");
		w.print("pending");
		// Text printed without println stays pending and is not returned as a line.
		Assert.Equal(new[] { "a 1", "b 2" }, w.lines());
	}

	[Fact]
	public void SkyParametersWrapAndClamp()
	{
		TOD_CycleParameters c = new TOD_CycleParameters { TimeOfDay = 25f, JulianDate = 366f, Latitude = 100f, MoonPhase = -3f };
		// Time of day wraps at 24 and the Julian date at 365, so both come out as 1. Latitude and
		// moon phase clamp to their limits.
		c.CheckRange();
		Assert.Equal(1f, c.TimeOfDay, 4);
		Assert.Equal(1f, c.JulianDate, 4);
		Assert.Equal(90f, c.Latitude);
		Assert.Equal(-1f, c.MoonPhase);
		TOD_CloudParameters cl = new TOD_CloudParameters { Scale1 = 0.5f, Density = -1f, ShadowStrength = 2f };
		// Scale1 is raised to at least 1, and density and shadow strength are clamped to 0 to 1.
		cl.CheckRange();
		Assert.Equal(1f, cl.Scale1);
		Assert.Equal(0f, cl.Density);
		Assert.Equal(1f, cl.ShadowStrength);
		TOD_LightParameters l = new TOD_LightParameters { Falloff = -1f };
		l.CheckRange();
		Assert.Equal(0f, l.Falloff);
	}

	private class CountingJob : ThreadedJob
	{
		public int finished;
		public int aborted;
		public int sleep;
		/// <summary>
		/// The sleep sets how long the job's thread runs.
		/// </summary>
		protected override void ThreadFunction() { Thread.Sleep(sleep); }
		protected override void OnFinish() { finished++; }
		protected override void OnAbort() { aborted++; }
	}

	[Fact]
	public void ThreadedJobFinishesOnceAndAnAbortedJobNeverFinishes()
	{
		CountingJob quick = new CountingJob();
		quick.Start();
		while (!quick.IsDone) Thread.Sleep(1);
		// Only the first Finish after the thread is done runs OnFinish; the second returns false.
		Assert.True(quick.Finish());
		Assert.False(quick.Finish());
		Assert.Equal(1, quick.finished);

		// A 100-second sleep keeps the job running until Abort stops it.
		CountingJob slow = new CountingJob { sleep = 100000 };
		slow.Start();
		Assert.True(slow.IsRunning);
		slow.Abort();
		Assert.False(slow.IsRunning);
		Assert.Equal(1, slow.aborted);
		// An aborted job runs OnAbort once and never reaches OnFinish.
		Assert.False(slow.Finish());
		Assert.Equal(0, slow.finished);
	}
}
