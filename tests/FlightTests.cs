/*
 * Flies the sample heli and plane in the play level, built from the model files the Flight helper
 * installs. Each test drives the game through Run commands: stick axes, frame counts, button
 * clicks, key presses, forced collisions and screen dumps. It then reads the shared Context, the
 * model's transform and its rigidbody. Some tests edit or delete the installed files between
 * Install and "load play", so the level builds a changed model. Others set Context fields directly
 * between runs. The model object is rebuilt on each load, so references taken before a reset or
 * reload may point to a replaced object.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The play level with the sample heli built from its files.
public class FlightTests : Flight
{
	[Fact]
	public void TheModelFolderIsBuiltFromItsFilesOnTheField()
	{
		Fly();
		Assert.Equal("Sample Heli", ctx.curItem.title);
		Assert.Equal(Context.M_HELI, ctx.mType);
		Assert.Equal("ModelObject", model.name);
		// The mass, centre of mass and inertia tensor come from the model's files, not from values
		// Unity computes from the colliders.
		Assert.Equal(1f, body.mass);
		Assert.Equal(new Vector3(0, 0.12f, 0), body.centerOfMass);
		Assert.Equal(new Vector3(0.02f, 0.03f, 0.02f), body.inertiaTensor);
		Assert.NotNull(model.transform.Find("body/fuselage").GetComponent<MeshCollider>());
		Assert.NotNull(model.transform.Find("body/MainRotor/MainRotor_rot/mainblade1").GetComponent<MeshCollider>());
		// The collider meshes end up as MeshColliders on the body parts themselves, as the two
		// Finds above show, and no separate Colliders node is left.
		Assert.Null(model.transform.Find("Colliders"));
		// The physics parts live under fmodel, apart from the visible body, each with the Physics
		// component for its kind.
		Assert.NotNull(model.transform.Find("fmodel/MainRotor/MainRotor_rot/rotordisk").GetComponent<PhysicsMainRotor>());
		Assert.NotNull(model.transform.Find("fmodel/TailRotor/TailRotor_rot/taildisk").GetComponent<PhysicsTailRotor>());
		Assert.NotNull(model.transform.Find("fmodel/Sphere_rot/dragbody").GetComponent<PhysicsSphere>());
	}

	[Fact]
	public void FullThrottleSpinsTheRotorUpAndTheModelClimbs()
	{
		// At closed throttle the model must stay on the ground for 50 frames before the climb is
		// measured.
		Fly("axis Throttle -1", "frames 50");
		Assert.True(model.transform.position.y < 0.01f);
		Run("axis Throttle 1", "frames 100");
		Assert.True(model.GetComponent<ModelControl>().rpm > 0.95f);
		Assert.True(model.transform.position.y > 2f);
		Assert.True(body.velocity.y > 1f);
	}

	[Fact]
	public void TheSticksTurnTheModelAboutTheirAxes()
	{
		Fly("axis Throttle 1", "frames 50");
		// Spins are compared in the model's own axes, and as changes from w0, so turning that is
		// already going on does not count.
		Vector3 w0 = model.transform.InverseTransformDirection(body.angularVelocity);
		Run("axis Aileron 1", "frames 10");
		Assert.True(model.transform.InverseTransformDirection(body.angularVelocity).x - w0.x > 0.3f);
		Run("axis Aileron 0", "axis Elevator 1", "frames 10");
		Assert.True(Mathf.Abs(model.transform.InverseTransformDirection(body.angularVelocity).z) > 0.3f);
		float yaw = model.transform.InverseTransformDirection(body.angularVelocity).y;
		Run("axis Elevator 0", "axis Rudder -1", "frames 50");
		Assert.True(Mathf.Abs(model.transform.InverseTransformDirection(body.angularVelocity).y - yaw) > 0.2f);
	}

	[Fact]
	public void TheRotorsConingLevelsItAndItsPrecessionTurnsAPitchIntoARollWhicheverWayItFaces()
	{
		Install("SampleHeli");
		string p = Path.Combine(data, "SampleHeli/params.txt");
		// The Replace only matches if the file has "\n" line ends and these two lines are
		// adjacent; otherwise the file stays unchanged and the rotor keeps its precession force of
		// 0.
		File.WriteAllText(p, File.ReadAllText(p).Replace("propPrecessionForce 0\nrenderGroupName MainRotor",
			"propPrecessionForce 50\npropConningCoef 3\nrenderGroupName MainRotor"));
		Run("load play", "axis Throttle 1", "frames 100");
		// A 30° tilt about x, with all spin cleared, leaves the coning as the only thing that
		// could turn the model back.
		model.transform.rotation = Quaternion.Euler(30, 0, 0);
		body.angularVelocity = Vector3.zero;
		Run("frames 2");
		Assert.True(model.transform.InverseTransformDirection(body.angularVelocity).x < -2f);   // rolls back level
		model.transform.rotation = Quaternion.Euler(0, 90, 0);
		// Yawed 90°, the forward axis is world x; the check that follows needs the pitching spin
		// to come out as local x roll.
		body.angularVelocity = model.transform.forward * 2;       // facing sideways, pitching
		Run("frames 1");
		Assert.True(model.transform.InverseTransformDirection(body.angularVelocity).x > 1f);    // and rolls
	}

	[Fact]
	public void ThePlanesPropellerSpinsUpItsServoMovesTheElevatorAndItsGearGetsAWheel()
	{
		Install("SamplePlane");
		Run("load play", "axis Throttle 1", "axis Elevator 1", "frames 50");
		Assert.Equal(Context.M_PLANE, ctx.mType);
		Assert.True(model.GetComponent<ModelControl>().rpm > 0.9f);
		Assert.NotNull(model.transform.Find("fmodel/Wing_rot/wingsurf").GetComponent<PhysicsWing>());
		float elevator = model.transform.Find("fmodel/Elevator/Elevator_rot").localEulerAngles.z;
		// Local Euler angles run from 0 to 360, so an elevator deflected downward by 10° to 60°
		// reads as 300 to 350.
		Assert.InRange(elevator, 300f, 350f);
		// The physics copy under fmodel and the visible copy under body must show the same
		// deflection.
		Assert.Equal(elevator, model.transform.Find("body/Elevator/Elevator_rot").localEulerAngles.z, 3);
		WheelCollider gear = model.transform.Find("body/maingear1_mov/maingear1/maingear1-col").GetComponent<WheelCollider>();
		// At full throttle the wheel brake is released.
		Assert.Equal(0f, gear.brakeTorque);
		Assert.Contains("'Gear Off'", Run("screen"));
		Run("axis Throttle -1", "frames 5");
		Assert.Equal(0.25f, gear.brakeTorque, 4);         // the brake is back at closed throttle
	}

	[Fact]
	public void EachPartPushesAlongItsOwnAxisThePlanePullsAlongItsNoseAndTheTailRotorHoldsTheHeading()
	{
		Install("SamplePlane");
		Run("load play");
		Vector3 start = model.transform.position;
		// The plane's nose points along its local -x axis.
		Vector3 nose = -model.transform.right;
		Run("axis Throttle 1", "frames 200");
		Assert.True(Vector3.Dot(model.transform.position - start, nose) > 3f);
		Install("SampleHeli");
		Run("load play", "axis Throttle 1", "frames 100");
		// With the rudder centred, the tail rotor keeps the yaw rate under 0.3 against the main
		// rotor's torque.
		Assert.True(Mathf.Abs(model.transform.InverseTransformDirection(body.angularVelocity).y) < 0.3f);
		Run("axis Rudder 1", "frames 25");
		Assert.True(model.transform.InverseTransformDirection(body.angularVelocity).y > 0.3f);
		Run("axis Rudder -1", "frames 50");
		Assert.True(model.transform.InverseTransformDirection(body.angularVelocity).y < -0.3f);
	}

	[Fact]
	public void ThrottleHoldStopsTheMotorAndIdleUpRunsItAtLowStick()
	{
		Fly("axis Throttle -1", "frames 100");
		ModelControl mc = model.GetComponent<ModelControl>();
		Assert.True(mc.rpm < 0.05f);
		// Button labels show the current state, so clicking "IdlUp Off" switches idle-up on.
		Run("click IdlUp Off", "frames 100");
		Assert.Equal(1f, ctx.idleUp);
		Assert.True(mc.rpm > 0.9f);
		// The click returns the next screen, whose label has flipped to On.
		Assert.Contains("'ThrHld On'", Run("click ThrHld Off"));
		Assert.Equal(1f, ctx.throttleHold);
		Run("frames 150");
		Assert.True(mc.rpm < 0.05f);
	}

	[Fact]
	public void TheSkillLevelScalesTheRates()
	{
		Fly("axis Aileron 1", "frames 2");
		// A transmitter built apart from the level reads the model's transmiter params, which must
		// be set before Start, and needs one FixedUpdate to take in the stick.
		SimTransmiter tx = new SimTransmiter("transmiter", "tx");
		tx.pr = model.GetComponent<ModelControl>().mParams.getComponentPR("transmiter", "tx");
		tx.Start();
		tx.FixedUpdate(0.02f);
		ctx.curSkill = 1;
		// Only the skill level changes between the two reads; at skill 1 the full-rate -1 is
		// scaled by 0.33.
		float low = tx.getControlData(1);
		ctx.curSkill = 3;
		float high = tx.getControlData(1);
		Assert.Equal(-1f, high, 4);
		Assert.Equal(0.33f * high, low, 4);
	}

	[Fact]
	public void TheHudMenuResetAndHintsUntilAStickMoves()
	{
		Fly();
		// The stick hint shows until a stick moves.
		Assert.Contains("Left Stick Control Area", Run("screen"));
		Run("axis Throttle 1", "frames 100");
		string moved = Run("screen");
		Assert.DoesNotContain("Left Stick Control Area", moved);
		Assert.Contains("FPS: 50", moved);
		Assert.Contains(" mph'", moved);
		// Reset reloads the play level, and the model starts again near the ground.
		Run("click Reset");
		Assert.Equal(Context.LEVEL_PLAY, Application.loadedLevel);
		Assert.True(model.transform.position.y < 1f);
		Run("click Menu");
		Assert.Equal(Context.LEVEL_MENU, Application.loadedLevel);
	}

	[Fact]
	public void AMainRotorStrikeSetsTheCrashFlagAndTheCrashScreenFollows()
	{
		Fly("frames 10");
		int seen = 0;
		// Only a main blade hitting the floor sets the crash flag.
		Run("collide mainblade1 FloorCube 5");
		// The flag is sampled over five frames, since it is only required to be set in at least
		// one of them.
		for (int i = 0; i < 5; i++)
		{
			if (ctx.crashFlag > 0) seen++;
			Run("frames 1");
		}
		Assert.True(seen > 0);
		// After 60 frames the crash screen is still missing; it appears only after 120.
		Assert.DoesNotContain("Crash!!!", Run("frames 50", "screen"));
		string crash = Run("frames 60", "screen");
		Assert.Contains("'Crash!!!'", crash);
		Assert.Contains("'Try another model'", crash);
		Assert.Contains("'Try another field'", crash);
		Run("frames 60");
		// Once the crash screen is up the game stops time; Reset starts it again and clears the
		// flag.
		Assert.Equal(0f, Time.timeScale);
		Run("click Reset");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0f, ctx.crashFlag);
	}

	[Fact]
	public void AHardHitBreaksTheModelApart()
	{
		Fly("frames 10");
		Transform tail = model.transform.Find("body/tail");
		// A hit of 30, against 5 for the blade strike, breaks parts off: the tail gets its own
		// rigidbody and no parent, and the blade is gone from the body.
		Run("collide tail FloorCube 30");
		Assert.Null(tail.parent);
		Assert.NotNull(tail.GetComponent<Rigidbody>());
		Assert.Null(model.transform.Find("body/MainRotor/MainRotor_rot/mainblade1"));
	}

	[Fact]
	public void APresetWindPushesTheModel()
	{
		Fly("axis Throttle 1", "frames 150", "click ThrHld Off", "frames 20");
		// The first 20 free frames give the calm velocity that the windy run is measured against.
		Vector3 calm = body.velocity;
		Run("click Reset", "click ThrHld On", "frames 150", "click ThrHld Off");
		// The wind is loaded after the model has spun up again, so both runs differ only in the
		// wind.
		ctx.loadWind(5);
		Run("frames 20");
		Assert.True(ctx.windVect.magnitude > 5f);
		// the wind vector points where the wind comes from: the model drifts the other way
		Assert.True(Vector3.Dot(body.velocity - calm, -ctx.windVect.normalized) > 0.5f);
	}

	[Fact]
	public void TheChaseCameraFollowsTheModelAndThePilotViewLooksAtIt()
	{
		Fly("axis Throttle 1", "frames 100");
		Transform cam = ctx.getGameCamera().transform;
		Vector3 toModel = (model.transform.position - cam.position).normalized;
		// The chase camera keeps the model within 10° of where it looks.
		Assert.True(Vector3.Angle(cam.forward, toModel) < 10f);
		Vector3 pilot = cam.position;
		// Switching the camera mode must bring the camera closer to the model than the pilot's
		// standing point was.
		ctx.camMode = Context.CM_OBJECT1;
		Run("frames 100");
		Assert.True(Vector3.Distance(cam.position, model.transform.position) < Vector3.Distance(pilot, model.transform.position));
	}

	[Fact]
	public void TheSoundsLoadAndFollowTheRotorWhileAMissingFileEndsTheLoad()
	{
		Install("SampleHeli");
		// With flap.wav gone, the sound loading stops short: audio1 still gets its clip, but
		// audio3 is left without one.
		File.Delete(Path.Combine(data, "SampleHeli/wavdata/flap.wav"));
		Run("load play", "axis Throttle 1", "frames 100");
		AudioSource hover = model.transform.Find("audio1").GetComponent<AudioSource>();
		Assert.NotNull(hover.clip);
		Assert.True(hover.isPlaying);
		float loud = hover.pitch;
		Assert.True(loud > 0.8f);
		Run("axis Throttle -1", "click ThrHld Off", "frames 150");
		// Either the pitch falls with the rotor speed or the sound is muted.
		Assert.True(hover.pitch < loud || hover.volume == 0f);
		Assert.Null(model.transform.Find("audio3").GetComponent<AudioSource>().clip);
	}

	[Fact]
	public void APlaneWithoutItsColliderFileIsBuiltWithAllItsNestedGears()
	{
		Install("SamplePlane");
		string dir = Path.Combine(data, "SamplePlane/data/");
		// Deleting colbody.ac makes the level build the plane without its collider file.
		File.Delete(dir + "colbody.ac");
		var ac = new System.Collections.Generic.List<string>(File.ReadAllLines(dir + "body.ac"));
		// The line before the name is the gear's OBJECT line; if the name is missing, IndexOf
		// gives -1 and GetRange throws.
		int at = ac.IndexOf("name \"maingear1\"") - 1;   // the gear is the last object of the file
		var gear = ac.GetRange(at, ac.Count - at);
		ac.RemoveRange(at, gear.Count);
		// The gear is removed from the end of the file and put back twice, the second copy
		// renamed, under a group node that declares two kids.
		var group = new System.Collections.Generic.List<string> { "OBJECT group", "name \"Gear\"", "kids 2" };
		group.AddRange(gear);
		group.AddRange(gear.ConvertAll(l => l.Replace("maingear1", "maingear2")));
		ac.InsertRange(ac.IndexOf("name \"Wing_rot\"") - 1, group);   // the wing and the rest follow the gear group
		File.WriteAllLines(dir + "body.ac", ac);
		Run("load play", "frames 5");
		Assert.Equal(2, model.GetComponentsInChildren<BasicGear>().Length);
		// The second gear must end up nested under the Gear group, with its own _mov node.
		Assert.NotNull(model.transform.Find("body/Gear/maingear2_mov/maingear2"));
	}

	[Fact]
	public void TheScreenshotKeyWritesAPicture()
	{
		string dir = Path.Combine(Application.dataPath, "../screenshots");
		var before = new System.Collections.Generic.List<string>(Directory.GetFiles(dir, "*.png"));
		Fly("key l");
		var shots = new System.Collections.Generic.List<string>(Directory.GetFiles(dir, "*.png"));
		shots.RemoveAll(before.Contains);
		Assert.Single(shots);
		// Only the first four bytes of the new file are checked against the expected header.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, new System.Collections.Generic.List<byte>(File.ReadAllBytes(shots[0])).GetRange(0, 4).ToArray());
		File.Delete(shots[0]);
		// The folder is moved aside so the key has to create it. The finally block deletes the
		// created folder and moves the old one back, even if an assert fails.
		Directory.Move(dir, dir + ".kept");                 // no screenshots folder: the key makes it
		try
		{
			Run("key l", "frames 1");
			Assert.Single(Directory.GetFiles(dir, "*.png"));
		}
		finally
		{
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
			Directory.Move(dir + ".kept", dir);
		}
	}
}
