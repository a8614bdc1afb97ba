// The host's scenes: for each level, the objects that the scripts look up by name or that carry
// the level's scripts, with the values a scene would set in the inspector.
using System;
using UnityEngine;

public static class Scenes
{
	private static readonly string[] names = { "home", "menu", "play", "purchase", "import", "boatgame", "test" };

	public static int Level(string name)
	{
		int n = Array.IndexOf(names, name);
		if (n < 0 && int.TryParse(name, out n) && (n < 0 || n >= names.Length)) n = -1;
		return n;
	}

	public static string Name(int level) { return level >= 0 && level < names.Length ? names[level] : level.ToString(); }

	public static void Build(int level)
	{
		switch (level)
		{
			case Context.LEVEL_HOME: Home(); break;
			case 6: Test(); break;
			default:
				Console.WriteLine("The " + Name(level) + " level's scripts are not in the build yet: an empty scene.");
				break;
		}
	}

	/// A camera carrying HomeMenu; its landscape is a blank placeholder.
	private static void Home()
	{
		GameObject cam = Camera("Main Camera");
		cam.AddComponent<HomeMenu>().landscape = (GameObject)Resources.Load("Landscape");
	}

	/// The project's test scripts: a turning cube, the two start loggers, a sphere to hit and a
	/// water surface.
	private static void Test()
	{
		Camera("Main Camera");
		GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
		cube.AddComponent<TestRotCube>();
		cube.AddComponent<Test123>();
		new GameObject("Test1").AddComponent<Test1>();
		new GameObject("Test2").AddComponent<Test2>();
		GameObject sphere = (GameObject)Resources.Load("Sphere");
		sphere.AddComponent<SphereCollider>();
		sphere.AddComponent<Sphere>();
		UnityEngine.Object.Instantiate(sphere, new Vector3(0, 5, 0), Quaternion.identity);
		GameObject water = GameObject.CreatePrimitive(PrimitiveType.Plane);
		water.name = "Water";
		water.AddComponent<WaterRendererFix>();
	}

	private static GameObject Camera(string name)
	{
		GameObject go = new GameObject(name);
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		return go;
	}
}
