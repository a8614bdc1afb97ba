/*
 * Builds a Coaxial Heli by hand, with the nodes its HeliController looks for, and flies it in the
 * play level that the Prefab base loads. Heli lays out the node tree with Add, attaches the
 * controller, and gives it a rocket prefab, which gets a rigidbody and collider the first time it
 * is loaded. Tests build several helis in one level, at spaced positions. They set Context fields
 * such as skill, crashTest and forceLoadParams before a heli is built, so it reads them when it
 * starts.
 */
using UnityEngine;
using Xunit;

// The built-in Coaxial Heli: HeliController on a model set up as its prefab sets it.
public class HeliTests : Prefab
{
	private GameObject rocket;

	// A rigidbody root with its sound, the two main rotors' colliders, a fuselage and a rotor disk.
	private HeliController Heli(float fixedPitch, Vector3 at)
	{
		if (rocket == null)
		{
			// The rocket resource gets a rigidbody and collider so that its launched clone can
			// fly.
			rocket = (GameObject)Resources.Load("Rocket");
			rocket.AddComponent<Rigidbody>();
			rocket.AddComponent<BoxCollider>();
		}
		GameObject m = new GameObject("ModelObject");
		m.transform.position = at;
		m.AddComponent<Rigidbody>();
		m.AddComponent<AudioSource>();
		// Setting a component's name renames its game object, so the node that "collide fuselage"
		// targets is this one.
		Add(m.transform, "body").gameObject.AddComponent<BoxCollider>().name = "fuselage";
		Add(m.transform, "body/Rotor1A/Rotor1B/mainrotor").gameObject.AddComponent<BoxCollider>();
		Add(m.transform, "body/Rotor2A/Rotor2B/mainrotor1").gameObject.AddComponent<BoxCollider>();
		Transform disk = Add(m.transform, "body/rotorDisk_mov/rotorDisk_rot/disk");
		disk.gameObject.AddComponent<MeshFilter>();
		disk.gameObject.AddComponent<MeshRenderer>();
		HeliController h = m.AddComponent<HeliController>();
		h.fixedPithFlag = fixedPitch;
		h.rocket = rocket;
		return h;
	}

	private static Transform Add(Transform t, string path)
	{
		// Each path segment reuses a direct child of that name or creates one, so shared prefixes
		// such as body give a single node.
		foreach (string n in path.Split('/'))
		{
			Transform c = t.Find(n);
			if (c == null) (c = new GameObject(n).transform).parent = t;
			t = c;
		}
		return t;
	}

	private HeliController Fly(params string[] commands)
	{
		Play("Coaxial Heli");
		HeliController h = Heli(1, Vector3.zero);
		Run(commands);
		return h;
	}

	private static Vector3 Spin(HeliController h)
	{
		// The spin is given in the heli's own axes, so the tests can compare roll, pitch and yaw
		// directly.
		return h.transform.InverseTransformDirection(h.rigidbody.angularVelocity);
	}

	[Fact]
	public void ThrottleLiftsTheHeliAndTheCyclicAndTailTurnIt()
	{
		HeliController h = Fly("axis Throttle 1", "frames 50");
		Assert.True(h.transform.position.y > 1f);
		Assert.True(h.rigidbody.velocity.y > 1f);
		Run("axis Throttle 0", "frames 5");
		Vector3 w = Spin(h);
		Run("axis Aileron 1", "frames 5");
		Assert.True(Spin(h).x - w.x < -0.3f);      // right aileron: rolls about -x
		w = Spin(h);
		Run("axis Aileron 0", "axis Elevator 1", "frames 5");
		Assert.True(Spin(h).z - w.z < -0.3f);      // elevator up: pitches about -z
		w = Spin(h);
		Run("axis Elevator 0", "axis Rudder 1", "frames 5");
		Assert.True(Spin(h).y - w.y > 0.3f);       // right rudder: turns clockwise from above
	}

	[Fact]
	public void AMainRotorOnTheFloorCubeOrAnyRotorHitInCrashTestCrashes()
	{
		HeliController h = Fly("axis Throttle 1", "frames 30");
		AudioSource sound = h.audio;
		Run("collide mainrotor FloorCube 5");
		Assert.True(ctx.crashFlag > 0);
		Assert.True(sound.mute);
		// the level swaps the model for its crashed version
		Assert.True(h == null);
		ctx.crashFlag = 0;
		// In crash test mode any rotor hit crashes, so even a tree counts.
		ctx.crashTest = true;
		Heli(1, Vector3.zero);
		// One frame lets the new heli start before the collision.
		Run("frames 1", "collide mainrotor Tree 1");
		Assert.True(ctx.crashFlag > 0);
	}

	[Fact]
	public void Fire1LaunchesACloneOfTheRocket()
	{
		Fly("frames 2");
		Input.PressButton("Fire1");
		Run("frames 2");                    // read in its frame, fired in the next physics step
		GameObject r = GameObject.Find("Rocket(Clone)");
		Assert.NotNull(r);
		Run("frames 10");
		Assert.True(r.transform.position.x > 2f);
	}

	[Fact]
	public void FlyingSpendsTheFreeRunTimeUntilTheBatteriesAreDischarged()
	{
		Fly();
		ctx.setRunTime(1);
		Run("axis Throttle 1", "frames 70");
		Assert.Equal(0, ctx.getRunTimeTS().TotalSeconds);
		Assert.Contains("Model batteries discharged", Run("frames 2", "screen"));
	}

	[Fact]
	public void ForceLoadParamsRereadsTheResourceParamsOrTheContentServers()
	{
		Play("Coaxial Heli");
		ctx.curItem.paramLines = new[] { "thrustCoef 5" };
		ctx.curItem.loadParams();
		// With forceLoadParams set, a new heli rereads its params, so the "thrustCoef 5" line is
		// lost: the built-in item gets 1.8 from its resource, and the store item below gets 2 from
		// the server lines, which replace the set ones.
		ctx.forceLoadParams = true;
		HeliController h = Heli(1, Vector3.zero);
		Run("frames 1");
		Assert.Equal(1.8f, h.thrustCoef);
		GameItem store = GameItem.getItemById(ctx.modelItems, "store.heli.scout");
		store.paramLines = new[] { "thrustCoef 5" };
		ctx.curModel = System.Array.IndexOf(ctx.modelItems, store);
		h = Heli(1, Vector3.zero);
		Run("frames 1");
		Assert.Equal("title Scout Heli", store.paramLines[0]);
		Assert.Equal(2f, h.thrustCoef);
	}

	[Fact]
	public void TheThrustCurveBranchesByPitchModeAndSkillLevel()
	{
		Play("Coaxial Heli");
		ctx.curSkill = 1;
		// The helis start at height 20, spaced 5 apart, so they fall freely without touching.
		HeliController beginner = Heli(1, new Vector3(0, 20, 0));
		// One frame lets the beginner start under skill 1 before the skill changes for the others.
		Run("frames 1");
		ctx.curSkill = 3;
		HeliController expert = Heli(1, new Vector3(5, 20, 0));
		HeliController collective = Heli(0, new Vector3(10, 20, 0));
		UnityEngine.Object.DestroyImmediate(expert.audio);   // without their sound they fly the same
		UnityEngine.Object.DestroyImmediate(collective.audio);
		Run("frames 25");
		Assert.Equal(1.6f, beginner.thrustCoef);
		Assert.Equal(2f, expert.thrustCoef);
		// mid stick: a fixed-pitch rotor runs at half thrust, a collective one at zero pitch
		Assert.True(expert.rigidbody.velocity.y > -0.5f);
		Assert.True(beginner.rigidbody.velocity.y < expert.rigidbody.velocity.y - 0.3f);
		Assert.True(collective.rigidbody.velocity.y < beginner.rigidbody.velocity.y - 1f);
		Assert.True(collective.rigidbody.velocity.y > -4f);      // yet its descent is braked
	}

	[Fact]
	public void OnlyAMainRotorCountsAsACrash()
	{
		Fly("frames 2");
		// Without crash test mode, neither the fuselage on the floor nor a main rotor on a tree
		// sets the crash flag.
		Run("collide fuselage FloorCube 5", "collide mainrotor Tree 5");
		Assert.Equal(0f, ctx.crashFlag);
		Run("collide mainrotor1 FloorCube 5");
		Assert.True(ctx.crashFlag > 0);
	}
}
