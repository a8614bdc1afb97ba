using UnityEngine;
using Xunit;

// The plane's prefab scripts: ModelContext, Propeller, Surface/Surface1, Servo, PropRender.
public class PlaneTests : Prefab
{
	private ModelContext mctx;

	private static GameObject Part(string name, Transform parent, float x0, float x1, float z0, float z1)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		Mesh m = new Mesh();
		m.vertices = new[] { new Vector3(x0, 0, z0), new Vector3(x1, 0, z0), new Vector3(x1, 0, z1), new Vector3(x0, 0, z1) };
		go.AddComponent<MeshFilter>().sharedMesh = m;
		go.AddComponent<MeshRenderer>();
		return go;
	}

	/// The trainer as its prefab sets it up: the nose along -x, a wing with 10 degrees of
	/// incidence, an elevator on a servo (its object at its hinge, its surface behind it), a
	/// propeller pushing forward and its spinning blades.
	private GameObject Plane(bool wings)
	{
		Play("Trainer Plane");
		GameObject m = new GameObject("ModelObject");
		m.AddComponent<Rigidbody>();
		m.AddComponent<AudioSource>();
		Transform f = new GameObject("fmodel").transform;
		f.parent = m.transform;
		if (wings)
		{
			Part("wing", f, -0.15f, 0.15f, -0.6f, 0.6f).transform.localEulerAngles = new Vector3(0, 0, -10);
			GameObject elevator = Part("elevator", f, 0f, 0.1f, -0.2f, 0.2f);
			elevator.transform.localPosition = new Vector3(0.5f, 0, 0);
			elevator.AddComponent<Surface1>();
			Servo s = elevator.AddComponent<Servo>();
			s.channel = 2;
			s.visual = true;
			f.Find("wing").gameObject.AddComponent<Surface>();
		}
		GameObject prop = Part("prop1", m.transform, -0.1f, 0.1f, -0.1f, 0.1f);
		prop.transform.localPosition = new Vector3(-0.5f, 0, 0);
		prop.transform.localEulerAngles = new Vector3(0, 0, 90);   // its thrust axis, local y, forward
		prop.AddComponent<BoxCollider>();
		prop.AddComponent<Propeller>();
		prop.AddComponent<PropRender>().type = 1;
		mctx = m.AddComponent<ModelContext>();
		return m;
	}

	[Fact]
	public void ThePropellerPullsAndSpinsAndTheServoTurnsTheElevator()
	{
		GameObject m = Plane(true);
		Assert.False(m.transform.Find("fmodel/wing").renderer.enabled);
		Run("axis Throttle 1", "axis Elevator 0.2", "frames 50");
		Assert.Equal(1f, mctx.rpm);
		Assert.True(m.rigidbody.velocity.x < -5f);
		Assert.Equal(0.9f + 1.2f, m.audio.pitch, 3);
		Assert.InRange(m.transform.Find("fmodel/elevator").localEulerAngles.z, 5f, 20f);
		Assert.Equal(0.1f, m.transform.Find("prop1").renderer.material.color.a, 3);
	}

	[Fact]
	public void ThePlaneTakesOffAtFullThrottleAndPitchesUpAndDownWithTheElevator()
	{
		GameObject m = Plane(true);
		Run("axis Throttle 1", "frames 50");
		Assert.True(m.transform.position.y > 0.5f);
		Run("axis Elevator 1", "frames 10");
		Assert.True(m.rigidbody.angularVelocity.z < -2f);   // the nose (-x) up
		Run("axis Elevator -1", "frames 10");
		Assert.True(m.rigidbody.angularVelocity.z > 1f);    // and down
	}

	[Fact]
	public void TheWingLiftsAndDragsInTheAirflow()
	{
		GameObject m = Plane(true);
		m.rigidbody.useGravity = false;
		m.transform.position = new Vector3(0, 50, 0);
		Run("axis Throttle -1", "frames 1");
		m.rigidbody.velocity = new Vector3(-15, 0, 0);
		Run("frames 5");
		Assert.True(m.rigidbody.velocity.y > 0.5f);
		Assert.True(m.rigidbody.velocity.x > -14.9f);
	}

	[Fact]
	public void APropellerContactCrashesCutsTheThrustAndBringsTheCrashedModel()
	{
		GameObject m = Plane(false);
		m.AddComponent<BoxCollider>();
		Run("axis Throttle 1", "frames 5", "collide ModelObject FloorCube 1");
		Assert.Equal(0f, ctx.crashFlag);
		Assert.Equal(1f, mctx.rpm);
		Run("collide prop1 FloorCube 1");
		Assert.True(ctx.crashFlag > 0f);
		Assert.Equal(0f, mctx.rpm);
		Assert.True(m == null);
		Assert.NotNull(GameObject.Find("ModelObject"));
	}

	[Fact]
	public void ThrustRisesToTheBestSpeedFallsBeyondItAndBrakesPastTheLimit()
	{
		GameObject m = Plane(false);
		m.rigidbody.useGravity = false;
		m.transform.position = new Vector3(0, 50, 0);
		Run("axis Throttle 1", "frames 1");
		float[] thrust = new float[4];
		float[] speeds = { 0f, 10f, 20f, 60f };
		for (int i = 0; i < speeds.Length; i++)
		{
			m.rigidbody.velocity = new Vector3(-speeds[i], 0, 0);
			float t = Time.fixedTime;
			Run("frames 1");
			thrust[i] = -(m.rigidbody.velocity.x + speeds[i]) * 0.5f / (Time.fixedTime - t);
		}
		Assert.Equal(12f, thrust[0], 0);     // 6 at rest, times 2 at full throttle
		Assert.InRange(thrust[1], 18.5f, 19.7f);   // 9.8 at the best speed
		Assert.InRange(thrust[2], 6f, 6.6f);       // a third of 9.8 at 20 m/s, on the way to 0 at 25
		Assert.True(thrust[3] < 0f);         // past twice the limit: braking
	}
}
