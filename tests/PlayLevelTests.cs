/*
 * Plays the level through touch, tilt and swipe commands and reads the results from the
 * Controller.ch channels, the model's position and the game field's world controller. GameField
 * reloads play on the Gate Track field, so the tests that call it start among its tiles and gates.
 * The final test runs the boats game, from its overlay and balloon timing to the reload after a
 * crash.
 */
using System;
using UnityEngine;
using Xunit;

// The on-screen sticks, tilt and swipe control, the track tiles and gates, and the boats game.
public class PlayLevelTests : Flight
{
	private void GameField()
	{
		// The field is looked up by title, so its position in landItems does not matter.
		ctx.curLandscape = Array.FindIndex(ctx.landItems, g => g.title == "Gate Track");
		ctx.curModel = 0;       // the coaxial heli: a blank placeholder to move by hand
		Run("load play");
	}

	[Fact]
	public void TouchSticksDriveTheirChannelsClampAndTheThrottleStickStaysWhereLeft()
	{
		// Mode 2 puts the throttle on the left stick and mode 1 puts it on the right, so the
		// channel that holds its value swaps between passes.
		foreach (int mode in new[] { 2, 1 })
		{
			ctx.controlMode = mode;
			// the throttle stick starts at the bottom and stays where it is left; the other centres
			Run("load play", "touch 1 240 300", "touch 2 1000 700");
			// Touch 2 lies beyond the right stick's travel, so channel 2 clamps at 1.
			Assert.Equal(mode == 2 ? -0.5f : 0.5f, Controller.ch[3], 3);   // left stick half up
			Assert.Equal(1f, Controller.ch[2], 3);                          // right stick clamped
			Assert.Equal(0.2f, Controller.ch[1], 3);
			Run("release 1", "release 2", "frames 1");
			// After release the throttle keeps its value (−0.5 on the left in mode 2, 1 on the
			// right in mode 1) and the other channels return to 0.
			Assert.Equal(mode == 2 ? -0.5f : 0f, Controller.ch[3], 3);
			Assert.Equal(mode == 1 ? 1f : 0f, Controller.ch[2], 3);
			Assert.Equal(0f, Controller.ch[1], 3);
		}
	}

	[Fact]
	public void OnADeviceTheLeftStickLiftsTheModelInModeTwoOnlyAndAControllersModeOutlastsTilt()
	{
		Install("SampleHeli");
		Application.platform = RuntimePlatform.Android;
		foreach (int mode in new[] { 2, 1 })
		{
			ctx.controlMode = mode;
			// The drag from 200 to 700 on the left stick is held for 100 frames, and it lifts the
			// model above 1 m only in mode 2.
			Run("load play", "touch 1 240 200", "touch 1 240 700", "frames 100", "release 1");
			Assert.Equal(mode == 2, model.transform.position.y > 1f);
		}
		// a game field's tilt control drives the sticks' channels for a while; a controller's mode comes back after
		ctx.ctl.ctrlMode = 3f;
		ctx.getGX().setControlSource(2);
		Run("frames 2");
		Assert.Equal(2f, ctx.ctl.ctrlMode);
		ctx.getGX().setControlSource(0);
		Run("frames 1");
		Assert.Equal(3f, ctx.ctl.ctrlMode);
	}

	[Fact]
	public void SwipesReadByDirectionOnceAboveTheMinimumLength()
	{
		Run("load play");
		SwipeControl swipe = GameObject.Find("Swipe").GetComponent<SwipeControl>();
		// A 10-pixel move is shorter than the minimum and reads NONE.
		Run("touch 5 600 400", "touch 5 610 400");
		Assert.Equal((int)SwipeControl.Swipe.NONE, swipe.getSwipe());
		Run("touch 5 300 430");
		// getSwipe reports a swipe once and then gives NONE.
		Assert.Equal((int)SwipeControl.Swipe.LEFT, swipe.getSwipe());
		Assert.Equal((int)SwipeControl.Swipe.NONE, swipe.getSwipe());
		// The release and a frame end the first swipe, and moving from 400 to 700 reads UP.
		Run("release 5", "frames 1", "touch 6 600 400", "touch 6 620 700");
		Assert.Equal((int)SwipeControl.Swipe.UP, swipe.getSwipe());
		// with a second finger down the first still swipes
		Run("release 6", "frames 1", "touch 7 600 400", "touch 8 100 100", "touch 7 900 400");
		Assert.Equal((int)SwipeControl.Swipe.RIGHT, swipe.getSwipe());
	}

	[Fact]
	public void TiltAndSwipeSteerThroughTheAutopilotOnAGameField()
	{
		GameField();
		// A Rigidbody without gravity moving at 5 m/s along x gives the autopilot a steady course.
		ctx.modelObject.AddComponent<Rigidbody>().useGravity = false;
		ctx.modelObject.rigidbody.velocity = new Vector3(5, 0, 0);
		ctx.getGX().setControlSource(2);
		// Under source 2, a tilt of 0.4 gives channel 1 −0.6.
		Run("tilt 0 0.4 0", "frames 2");
		Assert.Equal(-0.6f, Controller.ch[1], 3);
		ctx.getGX().setControlSource(1);
		Run("tilt 0 0 0", "frames 2");
		Assert.InRange(Controller.ch[1], -0.05f, 0.05f);  // on course along x: no roll
		Run("touch 5 600 400", "touch 5 600 700", "frames 2");
		Assert.Equal(0.4f, Controller.ch[6], 3);          // a swipe up: the climb command
		Run("release 5", "frames 1", "touch 6 600 400", "touch 6 900 400", "frames 2");
		Assert.True(Controller.ch[1] > 0.2f);             // a swipe right: turn to the next heading
	}

	[Fact]
	public void TheTileUnderTheModelIsTrackedAndGatesReportTheirPassDirection()
	{
		GameField();
		Transform m = ctx.modelObject.transform;
		Run("frames 1");
		// The tracked tile follows the model each frame: Tile1 at the origin and Tile2 at x = 100.
		Assert.Equal("Tile1", ctx.getGX().wc.curentTile.tile.name);
		m.position = new Vector3(100, 0, 0);
		Run("frames 1");
		Assert.Equal("Tile2", ctx.getGX().wc.curentTile.tile.name);
		m.position = new Vector3(0, 0, 500);
		Run("frames 1");
		// Off every tile curentTile is null, while lastTile keeps the last tile left.
		Assert.Null(ctx.getGX().wc.curentTile);
		Assert.Equal("Tile2", ctx.getGX().wc.lastTile.tile.name);

		GateControl gate = GameObject.Find("Tile1").GetComponent<GateControl>();
		foreach (float[] path in new[] { new[] { -0.5f, 0.5f, 2f }, new[] { 0.5f, -0.5f, -2f } })
		{
			// The state is cleared so that each path is judged alone: going from −z to +z gives 2,
			// and the reverse gives 1.
			gate.clearGateState();
			foreach (float z in path)
			{
				m.position = new Vector3(0, 0, z);
				Run("frames 2");
			}
			Assert.Equal(path[0] < 0 ? 2f : 1f, gate.getGateState());
		}
	}

	[Fact]
	public void GatesOpenCloseAndRotateOnCall()
	{
		GameField();
		GateControl gate = GameObject.Find("Tile1").GetComponent<GateControl>();
		Transform r = GameObject.Find("Tile1").transform.Find("TileObjects/RGate"), l = GameObject.Find("Tile1").transform.Find("TileObjects/LGate");
		Vector3 shut = r.position;
		gate.openRGate();
		gate.openLGate();
		// Opening drops each gate straight to local y −4.
		Assert.Equal(-4f, r.localPosition.y);
		Assert.Equal(-4f, l.localPosition.y);
		gate.closeRGate();
		Assert.Equal(shut, r.position);
		gate.rotRGate(90);
		// The turn is the rate times Time.deltaTime, so one call at 90 gives 90 × deltaTime.
		Assert.Equal(90f * Time.deltaTime, r.localEulerAngles.x, 2);
	}

	[Fact]
	public void AFinishedTrackStartsUnfinishedWhenPlayedAgain()
	{
		GameField();
		GameItem track = ctx.getGX().wc.curLevel;
		// Completing the last of the two sectors completes the level after one frame.
		track.curInd = 1;                       // the last of its two sectors
		track.curSector.sectorCompleted = true;
		Run("frames 1");
		Assert.True(track.levelCompleted);
		Run("load play", "frames 1");
		// Reloading play resets levelCompleted on the same GameItem.
		Assert.False(track.levelCompleted);
	}

	[Fact]
	public void TheBoatsGameShowsItsOverlayTimesTheBalloonsAndReloadsAfterACrash()
	{
		ctx.curModel = 2;
		ctx.curLandscape = Array.FindIndex(ctx.landItems, g => g.title == "Balloon Lake");
		string overlay = Run("load boatgame");
		Assert.Contains("'Goal: Pop all baloons for the fastest time!'", overlay);
		Assert.Contains("'Reset'", overlay);
		Run("send BoatGameLevelMenu addBaloon 1", "click Start", "frames 25");
		// 25 frames of 0.02 s make the 0.5 seconds shown.
		Assert.Contains("'Total=1 Popped=0 Seconds=0.5", Run("screen"));
		Run("send BoatGameLevelMenu popBaloon 1");
		Assert.Contains("Your time=0.5", Run("screen"));

		ctx.crashFlag = 1;
		// 160 frames after crashFlag is set, the play level is reloaded with the boat game menu on
		// its main camera.
		Run("frames 160");
		Assert.NotNull(GameObject.Find("Main Camera").GetComponent<BoatGameLevelMenu>());
		Assert.Equal(Context.LEVEL_PLAY, Application.loadedLevel);
	}
}
