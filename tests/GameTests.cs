/*
 * Plays the balloon game and the run-time limit of the free version in the play level. Balloons
 * are added and popped through LevelMenu messages, so the timer is driven without flying. Run time
 * is spent either by calling the Context directly with a moving rigidbody or by flying the model.
 * The tests read the spent time and wait time from the Context and check the hints on the screen.
 */
using UnityEngine;
using Xunit;

// The balloon game and the run-time limit of the free version in the play level.
public class GameTests : Flight
{
	[Fact]
	public void TheBalloonGameTimesThePoppingAndKeepsTheBestTime()
	{
		Install("SampleHeli");
		// Landscape 1 is the balloon field, whose start screen offers the game.
		Context.getContext().curLandscape = 1;
		string start = Run("load play");
		Assert.Contains("'Pop all balloons for the fastest time'", start);
		Assert.Contains("'Start: 3'", start);
		Run("send LevelMenu addBaloon 1", "send LevelMenu addBaloon 2");
		Assert.Contains("' Balloons=2 Seconds=", Run("click Start: 3"));
		// 50 frames make the one second that the running time starts with.
		Run("frames 50", "send LevelMenu popBaloon 1");
		Assert.Contains("' Balloons=1 Seconds=1.", Run("screen"));
		string done = Run("send LevelMenu popBaloon 2", "screen");
		Assert.Contains("'Your time=1.0", done);
		Assert.Contains(" Best time=1.0", done);
	}

	[Fact]
	public void SpentRunTimeDischargesTheBatteryWhichChargesAndRenews()
	{
		Fly();
		Assert.Equal(1f, ctx.payOption1);
		ctx.setRunTime(0.5f);
		Rigidbody moving = new GameObject("mover").AddComponent<Rigidbody>();
		moving.velocity = Vector3.one;
		// 30 updates of 0.02 s with the body moving spend 0.6 s, more than the 0.5 s left, so the
		// run time reaches zero.
		for (int i = 0; i < 30; i++) ctx.updateModelUse(0.02f, moving);
		Assert.Equal(0, ctx.getRunTimeTS().TotalSeconds);
		string battery = Run("frames 2", "screen");
		Assert.Contains("Model batteries discharged", battery);
		Assert.Contains("'Get 1 hour run time'", battery);
		Assert.Contains("'Get unlimited run time'", battery);

		Run("click Get unlimited run time");
		Assert.Equal(Context.LEVEL_MENU, Application.loadedLevel);
		// The click only goes to the menu; nothing is bought, so the pay option and the spent run
		// time stay as they were.
		Assert.Equal(1f, ctx.payOption1);
		Assert.Equal(0, ctx.getRunTimeTS().TotalSeconds);

		Run("load play");
		ctx.setWaitTime(1f);
		// 55 frames are 1.1 s, past the one-second wait, so the run time is renewed and the wait
		// time is set to -999.
		Run("frames 55");
		Assert.Equal(ctx.iRenewalRunTime, (float)ctx.getRunTimeTS().TotalSeconds);
		Assert.Equal(-999f, ctx.getWaitTime());
		Assert.DoesNotContain("Model batteries discharged", Run("frames 2", "screen"));
	}

	[Fact]
	public void AModelBuiltFromItsFilesSpendsItsRunTimeAndComesDownWhileItsBatteriesCharge()
	{
		Fly();
		ctx.setRunTime(1);
		// 100 frames at full throttle spend the one second, and the zero is also written to the
		// player prefs.
		Run("axis Throttle 1", "frames 100");
		Assert.Equal(0, ctx.getRunTimeTS().TotalSeconds);
		Assert.Equal("0", PlayerPrefs.GetString("runTime"));
		Assert.Contains("Model batteries discharged", Run("frames 2", "screen"));
		float top = model.transform.position.y;
		Run("frames 200");
		// With the batteries flat the controls lock, and the model sinks more than 2 m from where
		// it was.
		Assert.True(ctx.ctl.isLocked());
		Assert.True(model.transform.position.y < top - 2f);
	}
}
