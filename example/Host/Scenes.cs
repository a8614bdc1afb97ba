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
			case Context.LEVEL_MENU: Camera("Main Camera").AddComponent<MainMenu>(); Light(); break;
			case Context.LEVEL_PLAY: Play(); break;
			case Context.LEVEL_PURCHASE: Purchase(); break;
			case 4: Camera("Main Camera").AddComponent<ImportMenu>(); Light(); break;
			case 5: Play(); break;
			case 6: Test(); break;
		}
	}

	/// The boats game variant (loaded as "boatgame"): its play level carries BoatGameLevelMenu, or
	/// on a game field (game mode 1) LevelMenu, which holds the variant's game-field code.
	public static bool boats;

	/// A camera carrying HomeMenu; its landscape is a blank placeholder.
	private static void Home()
	{
		GameObject cam = Camera("Main Camera");
		cam.AddComponent<HomeMenu>().landscape = (GameObject)Resources.Load("Landscape");
	}

	/// The play level: the controller and its on-screen sticks with their bases and preview
	/// cameras, tilt and swipe control, the camera with the HUD (LevelMenu, or BoatGameLevelMenu in
	/// the boats variant off game fields, places the model and the field), the light, the close-up
	/// camera, the windsock with its camera, the frame-rate text and, on a game field, its track
	/// tiles.
	public static void Play()
	{
		Stick("LStick", 0.2f, 0.25f, 4, 3);
		Stick("RStick", 0.8f, 0.25f, 1, 2);
		new GameObject("LStickBase").AddComponent<GUITexture>();
		new GameObject("RStickBase").AddComponent<GUITexture>();
		new GameObject("Controller").AddComponent<Controller>();
		new GameObject("AutoPilot").AddComponent<AutoPilot>();
		new GameObject("Swipe").AddComponent<SwipeControl>();
		Light();
		Camera("CloseUpCam").AddComponent<CloseUpCam>();
		foreach (string name in new[] { "CamLJS", "CamRJS" })
		{
			GameObject stick = Camera(name);
			CamStickControl c = stick.AddComponent<CamStickControl>();
			if (name == "CamLJS")
			{
				c.ch1 = 4;
				c.ch2 = 3;
			}
			Child(stick, "stick8/YGimbal_mov/YGimbal_rot/XGimbal_mov/XGimbal_rot");
		}
		GameObject sock = new GameObject("winsock");
		Child(sock, "ver_mov/ver_rot/hor_mov/hor_rot");
		Child(sock, "ver_mov/ver_rot/arm");
		sock.AddComponent<WinsockControl>();
		Camera("SockCam").AddComponent<WinsockCam>();
		GameObject fps = new GameObject("FPS");
		fps.AddComponent<GUIText>();
		fps.AddComponent<ShowFPS>();
		GameObject cam = Camera("Main Camera");
		cam.transform.position = new Vector3(0, 1.7f, -15);
		cam.AddComponent<LookAtCamera>();
		GameItem field = Context.getContext().getLandGameItem(Context.getContext().curLandscape);
		if (boats && (field == null || field.getParamNum("gameMode") != 1)) cam.AddComponent<BoatGameLevelMenu>();
		else cam.AddComponent<LevelMenu>();
		cam.AddComponent<ScreenShot>();
		Tiles(field);
	}

	/// A game field's track tiles, one for each "Tile<n>" line of its params, side by side along
	/// x from the start: 100 m squares with their two gates.
	private static void Tiles(GameItem field)
	{
		for (int n = 1; field != null && field.getParamNum("Tile" + n) != GameItem.P_ERR; n++)
		{
			GameObject tile = new GameObject("Tile" + n);
			tile.transform.position = new Vector3(100 * (n - 1), 0, 0);
			tile.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
			Child(tile, "TileObjects/LGate").transform.localPosition = new Vector3(0, 0, 5);
			Child(tile, "TileObjects/RGate").transform.localPosition = new Vector3(0, 0, -5);
			tile.AddComponent<GateControl>();
		}
	}

	/// The object at the end of a path of names below the parent, made where missing.
	private static GameObject Child(GameObject parent, string path)
	{
		Transform t = parent.transform;
		foreach (string name in path.Split('/'))
		{
			Transform c = t.Find(name);
			if (c == null)
			{
				c = new GameObject(name).transform;
				c.parent = t;
			}
			t = c;
		}
		return t.gameObject;
	}

	/// The catalog: the camera with PurchaseMenu and the cube that shows the item's picture.
	private static void Purchase()
	{
		Camera("Main Camera").AddComponent<PurchaseMenu>();
		GameObject.CreatePrimitive(PrimitiveType.Cube).transform.position = new Vector3(4, 0.15f, 0);
		Light();
	}

	private static void Light()
	{
		new GameObject("DirectionalLight").AddComponent<Light>();
	}

	/// An on-screen stick at a screen position (0..1) sending its x and y to two channels; it
	/// takes touches on its half of the screen.
	private static void Stick(string name, float x, float y, int xChannel, int yChannel)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, y, 0);
		go.AddComponent<GUITexture>().pixelInset = new Rect(-32, -32, 64, 64);
		Joystick js = go.AddComponent<Joystick>();
		js.touchzoneRelPos = new Rect(x < 0.5f ? 0.25f : 0.75f, 0.5f, 0.5f, 1f);
		js.xChannel = xChannel;
		js.yChannel = yChannel;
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
		if (name == "Main Camera") go.tag = "MainCamera";
		go.AddComponent<Camera>();
		return go;
	}
}
