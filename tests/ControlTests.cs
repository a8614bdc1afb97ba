/*
 * Exercises the controllers in isolation, feeding fixed inputs and time steps and checking the
 * outputs against hand-worked numbers. Each controller object keeps state between calls, such as
 * the PID integral and last position, the heading-hold angle and the servo position, so the order
 * of calls within each test matters. Reset or a fresh instance gives each case a clean start.
 */
using Xunit;

// The controllers the model parts rest on: PID, gyros, servo.
public class ControlTests
{
	[Fact]
	public void PidIntegralStaysWithinItsLimitsAndOnlyTheSecondFormClampsTheOutput()
	{
		PIDController pid = new PIDController { pGain = 2f, iGain = 1f, dGain = 0f };
		float v = 0;
		for (int i = 0; i < 10; i++) v = pid.updatePID(1f, 0f);
		Assert.Equal(2f + 1f, v, 4);          // integral held at iMax 1
		for (int i = 0; i < 10; i++) v = pid.updatePID(-1f, 0f);
		Assert.Equal(-2f - 1f, v, 4);         // and at iMin -1
		pid.reset();
		// After reset the integral is empty again, so an error of 5 gives 2 × 5 = 10 before
		// clamping, and only this form cuts it to 1.
		Assert.Equal(1f, pid.updatePID1(5f, 0f));
		Assert.Equal(-1f, pid.updatePID1(-5f, 0f));
	}

	[Fact]
	public void PidDerivativeActsOnThePositionChange()
	{
		PIDController pid = new PIDController { pGain = 0f, iGain = 0f, dGain = 0.2f };
		// The first call compares position 2 with the fresh state's 0, giving 0.2 × 2 = 0.4,
		// negated to -0.4.
		Assert.Equal(-0.4f, pid.updatePID(0f, 2f), 4);
		Assert.Equal(0f, pid.updatePID(0f, 2f), 4);
		// The position moves from 2 to 3, so the derivative term is 0.2 × 1 = 0.2, negated.
		Assert.Equal(-0.2f, pid.updatePID(0f, 3f), 4);
	}

	[Fact]
	public void HeadingHoldCorrectsAccumulatedTurnWhileRateModeFollowsTheStick()
	{
		Gyro hh = new Gyro();
		float c = 0;
		for (int i = 0; i < 5; i++) c = hh.getHHPosition(0f, 0.5f, 0.02f);
		Assert.True(c < 0f);                   // turned right: correct left
		// This works out to about -0.0796, well inside the cap that the longer run below reaches.
		Assert.Equal(-2.5f / (2 * 3.1415927f) * 2f * 0.1f, c, 4);
		for (int i = 0; i < 1000; i++) c = hh.getHHPosition(0f, 1f, 0.02f);
		Assert.Equal(-1f, c);                  // capped at 100%

		Gyro rate = new Gyro();
		Assert.Equal(0.5f * 2f * 0.04f, rate.getRatePosition(0.5f, 0.3f, 0.02f), 5);
		// The same inputs give the same 0.04 a second time, so no state built up by the first call
		// shifts the rate output.
		Assert.Equal(0.5f * 2f * 0.04f, rate.getRatePosition(0.5f, 0.3f, 0.02f), 5);
		Assert.True(rate.getRatePosition(0.5f, 1.3f, 0.02f) > 0.04f); // a sudden turn is opposed
	}

	[Fact]
	public void AxisGyroVersionsAndFlybarLimits()
	{
		AxisGyro g = new AxisGyro("x");
		Assert.Equal(0f, g.updateGyroAxis(3, 0.02f, 1f, 0f, 0f, 30f, 12f, 0.5f, 1f, 1f, 1f, 1f, 1f));
		// With the same inputs, version 3 above gives 0 and version 1 gives 0.33, so the version
		// number alone picks the control law.
		Assert.Equal(0.33f, g.updateGyroAxis(1, 0.02f, 1f, 0f, 0f, 30f, 12f, 0.5f, 1f, 1f, 0f, 1f, 1f), 3);
		g.reset();
		Assert.Equal(1f, g.updateGyroAxis(2, 0.02f, 1f, 0f, 0f, 30f, 12f, 0.5f, 2f, 1f, 0f, 1f, 1f));
		AxisGyro rate = new AxisGyro("rate");         // rate gain alone: the turn over the hold rate
		Assert.Equal(0.1f, rate.updateGyroAxis(2, 0.02f, 0f, -1f, 0f, 30f, 10f, 0.5f, 0f, 1f, 0f, 1f, 1f), 4);
		AxisGyro fb = new AxisGyro("fb");
		float s = 0;
		// 200 steps of 0.02 are four simulated seconds, long enough for the flybar output to
		// settle at 1.
		for (int i = 0; i < 200; i++) s = fb.updateFlyBarAxis(0.02f, 0f, 10f, 0.2f, 0.3f, 0.1f);
		Assert.Equal(1f, s, 3);
	}

	[Fact]
	public void ServoTypesMoveAtTheirSpeed()
	{
		CVServo direct = new CVServo();
		// Type 6 follows the command at once but clamps it to the ±1 range, so 3 comes out as 1.
		direct.setServoType(6);
		Assert.Equal(1f, direct.getPosition(3f, 0.02f));

		CVServo normal = new CVServo();
		normal.setServoSpeed(0.2f);
		// A full-range travel time of 0.2 s with a step of 0.02 s moves the servo 0.02 / 0.2 = 0.1
		// per call.
		Assert.Equal(0.1f, normal.getPosition(1f, 0.02f), 4);
		Assert.Equal(0.1f, normal.getPosition(1f, 0f), 4);       // no time, no move
		for (int i = 0; i < 9; i++) normal.getPosition(1f, 0.02f);
		// After eleven steps of 0.1 toward 1 the position must not pass the target.
		Assert.True(normal.getPosition(1f, 0.02f) <= 1f);
		normal.setPosition(0.98f);
		// The gap to the target is 0.02, and 0.98 + 10 × 0.02 × 0.02 / 0.2 = 1.0, which is smaller
		// than the full step of 0.1.
		Assert.Equal(0.98f + 10f * 0.02f * 0.02f / 0.2f, normal.getPosition(1f, 0.02f), 4); // damped near the target

		// at 25 frames a second the default servo settles on its target without passing it
		CVServo slow = new CVServo();
		float pos = 0;
		for (int i = 0; i < 20; i++)
		{
			// A step of 0.04 is one frame at 25 frames a second; twenty frames are 0.8 s.
			pos = slow.getPosition(0.5f, 0.04f);
			Assert.True(pos <= 0.5f + 1e-5f);
		}
		Assert.Equal(0.5f, pos, 4);
	}
}
