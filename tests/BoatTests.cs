using System;
using System.IO;
using UnityEngine;
using Xunit;

// The Racing Boat on the lake, set up as its prefab would be: under "fmodel" the propeller (turned
// so its lift vector points forward, on the CG's height), the planing hull (a flat mesh trimmed 5°
// nose up) and the spray; the lake's water is a fluid volume at the lake level. In the boat stick
// mode (5) the throttle is the right stick's up/down: the Elevator axis.
public class BoatTests : Prefab
{
	GameObject boat, p;
	Propeller1 prop;
	ParticleEmitter spray;
	ModelContext mctx;

	void OnLake()
	{
		ctx.curLandscape = Array.FindIndex(ctx.landItems, g => g.title == "Lake");
		Play("Racing Boat");
	}

	/// The boat in the lake's water; held: kinematic, so its velocity stays as set.
	void Launch(bool held = false)
	{
		OnLake();
		Water("LakeWater", ctx.lakeLevelStart);
		Build(held);
	}

	void Build(bool held)
	{
		boat = new GameObject("ModelObject");
		boat.AddComponent<Rigidbody>().isKinematic = held;
		Transform fmodel = Part("fmodel", boat.transform, Vector3.zero, 0).transform;
		p = Part("propeller1", fmodel, new Vector3(0, -0.05f, -0.4f), 90);
		p.AddComponent<BoxCollider>();
		prop = p.AddComponent<Propeller1>();
		prop.thrustZero = 12; prop.thrustOpt = 16; prop.optSpeed = 8; prop.maxSpeed = 20;
		GameObject hull = Part("hull", fmodel, new Vector3(0, -0.05f, 0), -5);
		Mesh m = new Mesh();
		m.vertices = new[] { new Vector3(-0.12f, 0, -0.4f), new Vector3(0.12f, 0, 0.4f) };
		hull.AddComponent<MeshFilter>().sharedMesh = m;
		hull.AddComponent<WaterSurface>();
		GameObject blast = Part("blast", fmodel, new Vector3(0, 0, -0.45f), 0);
		spray = blast.AddComponent<ParticleEmitter>();
		blast.AddComponent<ParticleAnimator>();
		blast.AddComponent<WaterBlast>();
		mctx = boat.AddComponent<ModelContext>();
		Run("frames 1");
	}

	static GameObject Part(string name, Transform parent, Vector3 pos, float pitch)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = pos;
		go.transform.localRotation = Quaternion.Euler(pitch, 0, 0);
		return go;
	}

	/// A water 1 km across, its surface at the level.
	GameObject Water(string name, float level)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(0, level, 0);
		go.AddComponent<Water>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(1000, 10, 1000);
		box.center = new Vector3(0, -4, 0);
		go.AddComponent<FluidVolume>();
		return go;
	}

	[Fact]
	public void TheBoatPlanesOnTheLakeWithSprayAndStopsOutOfTheWater()
	{
		Launch();
		Rigidbody b = boat.rigidbody;
		Assert.Equal(ctx.lakeLevelStart, mctx.getWaterLevel());
		Run("axis Elevator -1", "frames 50");
		Assert.False(spray.emit);
		Assert.True(b.velocity.magnitude < 0.01f);
		Run("axis Elevator 1", "frames 150");
		Assert.True(spray.emit && spray.maxEmission > 300);
		Assert.True(b.velocity.z > 10);
		Run("axis Elevator -1");
		for (int i = 0; i < 10; i++)
		{
			// gliding: the hull's lift holds it at the surface, off the floor; its drag alone slows it
			float v = b.velocity.z;
			Run("frames 5");
			Assert.InRange(boat.transform.position.y, 0.02f, 0.2f);
			Assert.True(b.velocity.z < v);
		}
		Run("axis Elevator 1", "frames 1");
		Assert.True(prop.thrust > 0 && spray.emit);
		GameObject.Find("LakeWater").transform.position = new Vector3(0, -20, 0);   // the lake drained
		Run("frames 1");
		Assert.Equal(-1000f, mctx.getWaterLevel());
		Run("frames 5");
		Assert.Equal(0f, prop.thrust);
		Assert.False(spray.emit);

		// the Water shows only where the model is: the water of getWatObject or its parents
		GameObject lake = GameObject.Find("LakeWater"), pond = Water("Pond", 0);
		lake.AddComponent<EnableWaterScript>().myWaterId = 1;
		pond.AddComponent<EnableWaterScript>().myWaterId = 2;
		ctx.getGX().setWatObject(Part("shore", pond.transform, Vector3.zero, 0));
		Run("frames 2");
		Assert.True(pond.GetComponent<Water>().enabled && !lake.GetComponent<Water>().enabled);
		ctx.getGX().setWatObject(lake);
		Run("frames 2");
		Assert.True(lake.GetComponent<Water>().enabled && !pond.GetComponent<Water>().enabled);
	}

	[Fact]
	public void ForceLoadParamsReadsTheResourceParamsElseTheContentServers()
	{
		ctx.forceLoadParams = true;
		OnLake();
		GameItem item = ctx.getModelGameItem(ctx.curModel);
		item.paramLines = new[] { "title Racing Boat", "conentType 3", "mass 9" };
		item.loadParams();
		Build(false);
		Assert.Equal(20f, mctx.getWaterCoef());

		UnityEngine.Object.DestroyImmediate(boat);
		Directory.CreateDirectory(Path.Combine(data, "server/boats/rebel"));
		File.WriteAllLines(Path.Combine(data, "server/boats/rebel/params.txt"), new[] { "title Racing Boat", "conentType 3", "mass 2.5", "waterCoef 30" });
		ctx.webAddress = "file://" + Path.Combine(data, "server");
		ctx.resourceTable.Remove(item.productIdentifier);
		item.productLocation = "boats/rebel";
		Build(false);
		Assert.Equal(2.5f, boat.rigidbody.mass);
		Assert.Equal(30f, mctx.getWaterCoef());
	}

	[Fact]
	public void ThrustAndSprayFadeAsThePropellerRisesAboveTheWater()
	{
		Launch(true);
		Run("axis Elevator 1", "frames 30");
		Assert.Equal(12f, prop.thrust, 3);
		Assert.Equal(1f, mctx.rpm, 3);
		Assert.Equal(500f * 50 / 60, spray.maxEmission, 1);
		Water("Low", -0.1f);   // the propeller 0.05 above: half
		Run("frames 30");
		Assert.Equal(-0.1f, mctx.getWaterLevel());
		Assert.Equal(6f, prop.thrust, 3);
		Assert.Equal(0.5f, mctx.rpm, 3);
		Assert.Equal(500f * 50 / 60 / 2, spray.maxEmission, 1);
		Water("Lower", -0.2f);  // 0.1 or more above: none
		Run("frames 30");
		Assert.Equal(0f, prop.thrust);
		Assert.False(spray.emit);
	}

	[Fact]
	public void ThrustRisesToOptSpeedFallsToMaxSpeedAndReversesAtHalfBeyond()
	{
		Launch(true);
		// throttle axis, speed, thrust; half throttle halves maxSpeed (10) and caps the speed at
		// twice that: 14 m/s is 4 beyond it, 24 counts as 20, 10 beyond
		float[,] cases = { { 1, 4, 14 }, { 1, 14, 8 }, { 1, 24, -7 }, { 0, 14, -14 / 4f }, { 0, 24, -(16 - 16 * 2 / 12f) / 4 } };
		for (int i = 0; i < cases.GetLength(0); i++)
		{
			Input.SetAxis("Elevator", cases[i, 0]);
			boat.rigidbody.velocity = new Vector3(0, 0, cases[i, 1]);
			Run("frames 1");
			Assert.Equal(cases[i, 2], prop.thrust, 3);
		}
	}
}
