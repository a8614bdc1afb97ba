/*
 * Tests of the play level's views, each setting fields on the shared ctx (camera mode, model,
 * landscape, frame rate, wind) and then passing command strings such as "frames 60" to the base
 * class's Fly or Run. Assertions then read live scene objects: the game camera through cam, and
 * other objects found by name. When a field is set before "load play", it is in place as the level
 * loads. A mode change made during play is checked only after further frames.
 */
using System;
using UnityEngine;
using Xunit;

// The play level's views: the game camera's modes, the close-up camera, the stick previews, the
// frame rate and the windsock.
public class ViewTests : Flight
{
	private Camera cam { get { return ctx.getGameCamera().camera; } }

	/// <summary>
	/// Gives the unit direction from t to the model, so a camera's forward can be compared against
	/// it to check that the camera is looking at the model.
	/// </summary>
	private Vector3 Seen(Transform t) { return (model.transform.position - t.position).normalized; }

	[Fact]
	public void EachCameraModeGivesItsViewAndSwitchingInPlayTakesEffect()
	{
		Fly("axis Throttle 1", "frames 60");
		// The position is taken after 60 frames of flight; five more frames must leave it exactly
		// unchanged.
		Vector3 pilot = cam.transform.position;
		Run("frames 5");
		Assert.Equal(pilot, cam.transform.position);                       // pilot view: stays
		Assert.True(Vector3.Angle(cam.transform.forward, Seen(cam.transform)) < 5f);
		ctx.camMode = Context.CM_TOP;
		Run("frames 2");
		Assert.InRange(cam.fieldOfView, 5f, 24.9f);                         // top: narrower with distance
		ctx.camMode = Context.CM_FRONT;
		Run("frames 2");
		Assert.Equal(25f, cam.fieldOfView);
		ctx.camMode = Context.CM_OBJECT1;                                   // chase: closes in
		// Measured at the switch, before any chase frame, so the model must end at least 5 units
		// closer after 100 frames.
		float far = Vector3.Distance(cam.transform.position, model.transform.position);
		Run("frames 100");
		Assert.True(Vector3.Distance(cam.transform.position, model.transform.position) < far - 5f);
		ctx.camMode = Context.CM_OBJECT4;                                   // onboard: turns with the model
		Run("frames 2");
		// The onboard camera must match the model's rotation turned -90 degrees about y, within 5
		// degrees.
		Assert.True(Quaternion.Angle(model.transform.rotation * Quaternion.Euler(0, -90, 0), cam.transform.rotation) < 5f);
	}

	[Fact]
	public void TheChaseViewsOfCarsFollowFromTheirOwnPoints()
	{
		ctx.curModel = 3;                   // the buggy: a blank placeholder here, standing still
		ctx.camMode = Context.CM_OBJECT2;
		Run("load play", "frames 3");
		Assert.True(Vector3.Angle(cam.transform.forward, (ctx.modelObject.transform.position - cam.transform.position).normalized) < 1f);
		ctx.camMode = Context.CM_OBJECT4;
		Run("frames 2");
		// Checked to two decimals: the camera height is fixed at 0.9 for this car.
		Assert.Equal(0.9f, cam.transform.position.y, 2);
	}

	[Fact]
	public void TheGameModeFollowsBehindTheModelOnItsTile()
	{
		ctx.curLandscape = Array.FindIndex(ctx.landItems, g => g.title == "Gate Track");
		ctx.camMode = Context.CM_PLAYER;
		Fly("frames 200");
		Assert.Equal("Tile1", ctx.getGX().wc.lastTile.tile.name);
		// The camera should sit at x 0, height 3 and 20 units behind the model along z, within 1
		// unit.
		Vector3 behind = new Vector3(0, 3, ctx.mobj.transform.position.z - 20);
		Assert.True(Vector3.Distance(behind, cam.transform.position) < 1f);
	}

	[Fact]
	public void TheCloseUpCameraNarrowsWithDistance()
	{
		Fly("axis Throttle 1", "frames 40");
		Camera closeUp = GameObject.Find("CloseUpCam").camera;
		// The field of view is 60 over the model's distance from the origin; for example, 12 units
		// gives 5 degrees.
		Assert.Equal(60f / ctx.mobj.transform.position.magnitude, closeUp.fieldOfView, 1);
		float near = closeUp.fieldOfView;
		Run("frames 60");
		// Less than half after 60 more frames, so the distance has more than doubled.
		Assert.True(closeUp.fieldOfView < near / 2f);
	}

	[Fact]
	public void TheViewsFindAModelAwayFromTheOriginWhereItIs()
	{
		ctx.curLandscape = Array.FindIndex(ctx.landItems, g => g.title == "Gate Track");   // a game field: the stick previews follow
		ctx.curModel = 0;                   // the coaxial heli: a blank placeholder to move by hand
		Run("load play");
		GameObject cube = new GameObject("FloorCube");
		cube.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
		new GameObject("FloorCube1");
		// Worked numbers: the distance is sqrt(3600+25+100), about 61.03, so the field of view is
		// about 0.983 and both near clip planes are about 51.03.
		model.transform.position = new Vector3(60, 5, 10);
		Run("frames 2");
		float d = model.transform.position.magnitude;
		Camera closeUp = GameObject.Find("CloseUpCam").camera;
		Assert.Equal(60f / d, closeUp.fieldOfView, 3);
		Assert.Equal(d - 10f, closeUp.nearClipPlane, 3);
		Assert.True(Vector3.Angle(cam.transform.forward, Seen(cam.transform)) < 1f);
		Assert.Equal(d - 10f, cam.nearClipPlane, 3);
		Assert.Equal(Vector3.zero, cube.transform.position);              // well inside the floor cube: it stays
		Vector3 stick = GameObject.Find("CamRJS").transform.position;
		// On a game field, the right stick preview sits over the model's x and z.
		Assert.Equal(new Vector2(60, 10), new Vector2(stick.x, stick.z));
		ctx.camMode = Context.CM_OBJECT4;
		Run("frames 2");
		Assert.Equal(model.transform.position + new Vector3(0, 2, 0), cam.transform.position);
	}

	[Fact]
	public void TheStickPreviewsTiltWithTheAxesAndGiveWayToTexturesBelow15Fps()
	{
		Fly("axis Elevator 0.21", "frames 3");
		GameObject right = GameObject.Find("CamRJS");
		Assert.True(right.camera.enabled);
		Assert.False(GameObject.Find("RStick").guiTexture.enabled);
		// An Elevator input of 0.21 must read back above 0.3 from axis 2, and the gimbal tilts by
		// 30 degrees times that value.
		float v = ctx.ctl.getAxis(2);
		Assert.True(v > 0.3f);
		Assert.True(Quaternion.Angle(Quaternion.Euler(30 * v, 0, 0), right.transform.Find("stick8/YGimbal_mov/YGimbal_rot").localRotation) < 0.1f);
		// Below 15, a single frame turns the camera preview off and the RStick texture on.
		ctx.fps = 10;
		Run("frames 1");
		Assert.False(right.camera.enabled);
		Assert.True(GameObject.Find("RStick").guiTexture.enabled);
	}

	[Fact]
	public void ShowFpsShowsAndColoursTheRate()
	{
		Fly("frames 30");
		GUIText text = GameObject.Find("FPS").guiText;
		Assert.Equal("50.00 FPS", text.text);
		Assert.Equal(Color.white, text.material.color);
		// 1 / 0.05 gives the expected 20.00, shown in yellow instead of white.
		Engine.frameTime = 0.05f;
		Run("frames 25");
		Assert.Equal("20.00 FPS", text.text);
		Assert.Equal(Color.yellow, text.material.color);
	}

	[Fact]
	public void TheWindsockTurnsIntoTheWindAndItsCameraShowsOnlyWithWindAndSock()
	{
		Fly("frames 3");
		Assert.False(GameObject.Find("SockCam").camera.enabled);
		ctx.curWind = 4;
		ctx.loadWind(4);
		Run("frames 3");
		Assert.True(GameObject.Find("SockCam").camera.enabled);
		Vector3 w = ctx.wind.getWindVect(ctx.modelObject.transform.position);
		// Only the horizontal wind counts, and the sock must face against it within 2 degrees.
		w.y = 0;
		Transform sock = GameObject.Find("winsock").transform.Find("ver_mov/ver_rot");
		Assert.True(Vector3.Angle(-w, sock.forward) < 2f);
		// The wind stays set, so turning the sock off alone hides its camera.
		ctx.showWindsock = false;
		Run("frames 1");
		Assert.False(GameObject.Find("SockCam").camera.enabled);
	}
}
