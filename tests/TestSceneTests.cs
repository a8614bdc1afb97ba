/*
 * Loads the host's test level and checks its scripts by their effects: the cube's turn rate, the
 * start log lines, the sphere's removal by hits or by time, and the water's shader.
 */
using UnityEngine;
using Xunit;

// The project's test scripts in the host's test level.
public class TestSceneTests : Scene
{
	[Fact]
	public void TheCubeTurnsNinetyDegreesASecond()
	{
		Run("load test");
		GameObject cube = GameObject.Find("Cube");
		float start = cube.transform.eulerAngles.y;
		Run("frames 25");
		// 25 frames of 0.02 s are half a second, so 90 degrees a second gives 45.
		Assert.Equal(45f, cube.transform.eulerAngles.y - start, 1);
	}

	[Fact]
	public void TheStartLoggersLogTheirOwnStartOnce()
	{
		System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
		Debug.logHandler = log.Add;
		// The handler is cleared in finally even if the run throws.
		try { Run("load test", "frames 5"); }
		finally { Debug.logHandler = null; }
		Assert.Equal(new[] { "Test1: start", "Test2: Start" }, log.ToArray());
	}

	[Fact]
	public void TheSphereGoesAfterMoreThanThreeHitsByOtherSpheresOrAHundredSeconds()
	{
		Run("load test");
		GameObject sphere = GameObject.Find("Sphere(Clone)");
		// Four ground hits leave the sphere, so only hits by other spheres count.
		for (int i = 0; i < 4; i++) Run("collide Sphere(Clone) Ground 1");
		Assert.True(sphere);                    // the ground is no hit
		GameObject other = new GameObject("Sphere(Clone)");
		other.AddComponent<SphereCollider>();
		// Three hits by another Sphere(Clone) keep it, and the fourth removes it.
		for (int i = 0; i < 3; i++) { Physics.Collide(sphere.collider, other.collider, Vector3.up); Run("frames 1"); }
		Assert.True(sphere);
		Physics.Collide(sphere.collider, other.collider, Vector3.up);
		Run("frames 1");
		Assert.False(sphere);

		// 4990 frames are 99.8 s, and 20 more pass the hundred-second limit.
		Run("load test", "frames 4990");
		Assert.NotNull(GameObject.Find("Sphere(Clone)"));
		Run("frames 20");
		Assert.Null(GameObject.Find("Sphere(Clone)"));
	}

	[Fact]
	public void TheWaterGetsTheWaterShader()
	{
		Run("load test");
		Assert.Equal("FX/Water", GameObject.Find("Water").renderer.material.shader.name);
	}
}
