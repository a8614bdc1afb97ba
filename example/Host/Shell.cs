// The host's typed commands: each runs the frames it needs and prints what follows.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Turns one typed line into engine actions. Execute splits off the command word and checks the
/// argument, then drives the GUI, input, messages or collisions. It then runs a few frames through
/// Run so the scripts can react, and PrintScreen lists what the last frame drew. The constructor
/// hands Scenes.Build to the engine, and Escape and Unescape keep two-line texts on one output
/// line. Execute returns false on quit or once Engine.quit is set, which ends Program's read loop.
/// </summary>
public class Shell
{
	private readonly TextWriter output;
	private readonly bool realTime;

	/// realTime: frames take their time (50 a second) as in the engine, so that downloads and
	/// background jobs keep pace with the game.
	public Shell(TextWriter output, bool realTime)
	{
		this.output = output;
		this.realTime = realTime;
		// This must be set before any load command, and Program's first Execute is a load.
		Engine.buildLevel = Scenes.Build;
	}

	private const string Help =
		"screen                 what the last frame drew\n" +
		"click <text>           click the button with that text\n" +
		"toggle <text>          flip the toggle with that text\n" +
		"slide <n> <value>      set the n-th slider on the screen (from 1)\n" +
		"type <text>            type the text into the text field\n" +
		"key <key>              press a key for one frame (Escape, l, ...)\n" +
		"frames <n>             run n frames (50 a second)\n" +
		"load <level>           load a level: home, menu, play, purchase, import, boatgame, test\n" +
		"axis <name> <value>    set an input axis (Aileron, Elevator, Throttle, Rudder: -1..1)\n" +
		"touch <id> <x> <y>     a finger down (or moved) at screen pixels (1200x800, y up)\n" +
		"release <id>           the finger up\n" +
		"tilt <x> <y> <z>       the device's tilt (acceleration)\n" +
		"state                  the model: position, rotation, velocity, spin (rad/s about its own axes), rpm, crash flag\n" +
		"send <object> <method> [n]  the message to the object's scripts (e.g. send LevelMenu addBaloon 1)\n" +
		"objects                the scene's objects: position, rotation, scripts\n" +
		"collide <a> <b> <speed>  the collision message for collider a hitting b\n" +
		"quit                   end the program";

	/// Runs one command line; false once the program should end.
	public bool Execute(string line)
	{
		line = line.Trim();
		// Blank lines and lines starting with # do nothing and keep the loop going.
		if (line.Length == 0 || line.StartsWith("#")) return true;
		// The line splits at its first space: "slide 2 0.5" gives cmd "slide" and arg "2 0.5".
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string arg = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
		switch (cmd)
		{
			case "help": output.WriteLine(Help); break;
			case "screen": PrintScreen(); break;
			case "click":
				// A control that is not on the screen prints a note and returns without running a
				// frame.
				if (!OnScreen("button", arg)) return true;
				GUI.Click(Unescape(arg));
				// Two frames run before the screen is printed, as after toggle, slide, type, key
				// and load.
				Run(2);
				PrintScreen();
				break;
			case "toggle":
				if (!OnScreen("toggle", arg)) return true;
				GUI.Toggle(Unescape(arg));
				Run(2);
				PrintScreen();
				break;
			case "slide":
				string[] sl = arg.Split(' ');
				int si;
				float sv;
				// Numbers are read with the invariant culture, so "0.5" parses the same under any
				// locale.
				if (sl.Length != 2 || !int.TryParse(sl[0], out si) || !float.TryParse(sl[1], NumberStyles.Float, CultureInfo.InvariantCulture, out sv)) { output.WriteLine("slide takes a slider's number and a value"); return true; }
				GUI.Slide(si, sv);
				Run(2);
				PrintScreen();
				break;
			case "type":
				GUI.Type(arg);
				Run(2);
				PrintScreen();
				break;
			case "key":
				Input.PressKey(arg);
				Run(2);
				PrintScreen();
				break;
			case "frames":
				int n;
				if (!int.TryParse(arg, out n)) { output.WriteLine("frames takes a number"); return true; }
				Run(n);
				output.WriteLine("ran " + n + " frames");
				break;
			case "load":
				int level = Scenes.Level(arg);
				if (level < 0) { output.WriteLine("no level '" + arg + "'"); return true; }
				// Only home and boatgame (5) set the boats flag. Home clears it and boatgame sets
				// it, so "load play" after "load boatgame" still builds the boats play level and
				// keeps modelType at APP_BOATS1.
				if (level == Context.LEVEL_HOME || level == 5)
				{
					Scenes.boats = level == 5;
					Context.getContext().modelType = Scenes.boats ? Context.APP_BOATS1 : 0;
				}
				Application.LoadLevel(level);
				Run(2);
				PrintScreen();
				break;
			case "axis":
				string[] ax = arg.Split(' ');
				float v;
				if (ax.Length != 2 || !float.TryParse(ax[1], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) { output.WriteLine("axis takes a name and a value"); return true; }
				Input.SetAxis(ax[0], v);
				// The echo reads the axis back from Input, showing the value as Input now holds
				// it.
				output.WriteLine(ax[0] + " = " + Input.GetAxis(ax[0]));
				break;
			case "touch":
				float[] t = Numbers(arg, 3);
				if (t == null) { output.WriteLine("touch takes an id and x y in pixels"); return true; }
				// The id is truncated to an int: "touch 1.7 600 400" moves finger 1.
				Input.SetTouch((int)t[0], t[1], t[2]);
				Run(1);
				output.WriteLine("finger " + (int)t[0] + " at " + t[1] + "," + t[2]);
				break;
			case "release":
				float[] r = Numbers(arg, 1);
				if (r == null) { output.WriteLine("release takes an id"); return true; }
				Input.ReleaseTouch((int)r[0]);
				Run(1);
				output.WriteLine("finger " + (int)r[0] + " up");
				break;
			case "tilt":
				float[] a3 = Numbers(arg, 3);
				if (a3 == null) { output.WriteLine("tilt takes x y z"); return true; }
				Input.acceleration = new Vector3(a3[0], a3[1], a3[2]);
				output.WriteLine("tilt " + Input.acceleration);
				break;
			case "state": PrintState(); break;
			case "send":
				string[] m = arg.Split(' ');
				// FindObject returns the first object whose name matches, or that carries a
				// component of that name.
				GameObject target = m.Length >= 2 ? FindObject(m[0]) : null;
				if (target == null) { output.WriteLine("send takes an object's name (or a script's) and a method"); return true; }
				// An optional third word is sent as an int, so "send LevelMenu addBaloon 1" passes
				// 1. A third word that is not a number sends the message with no argument.
				float[] n1 = m.Length > 2 ? Numbers(m[2], 1) : null;
				if (n1 != null) target.SendMessage(m[1], (int)n1[0]);
				else target.SendMessage(m[1]);
				Run(1);
				break;
			case "objects": PrintObjects(); break;
			case "collide":
				string[] a = arg.Split(' ');
				float speed;
				// The first collider must be found in the scene. With fewer or more than three
				// words, the line prints the usage note.
				Collider hit = a.Length == 3 ? FindCollider(a[0]) : null;
				if (hit == null || !float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
				{
					output.WriteLine("collide takes the names of two colliders, the first in the scene, and a speed");
					return true;
				}
				// The second name may instead be a resource: the loaded object gets a new
				// BoxCollider.
				Collider other = FindCollider(a[1]);
				if (other == null)
				{
					other = ((GameObject)Resources.Load(a[1])).AddComponent<BoxCollider>();
				}
				// The speed becomes a velocity straight along y: "collide a b 3" passes (0, 3, 0).
				Physics.Collide(hit, other, new Vector3(0, speed, 0));
				Run(1);
				output.WriteLine(a[0] + " hit " + a[1] + " at " + speed + " m/s");
				break;
			case "quit": return false;
			default: output.WriteLine("unknown command '" + cmd + "'; type 'help'"); break;
		}
		// Checked after every command, so a click that quits the application also ends the read
		// loop.
		if (Engine.quit) output.WriteLine("The application quit.");
		return !Engine.quit;
	}

	private void Run(int frames)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		// Frames stop early once a frame sets Engine.quit.
		for (int i = 0; i < frames && !Engine.quit; i++)
		{
			Engine.Frame();
			// The wait targets the end time of frame i+1, counted from the start. With a frame
			// time of 0.02 s, after the third frame the target is 60 ms; if 45 ms have passed, the
			// loop sleeps 15. A slow frame is made up by not sleeping.
			int wait = (int)((i + 1) * Engine.frameTime * 1000 - clock.ElapsedMilliseconds);
			if (realTime && wait > 0) System.Threading.Thread.Sleep(wait);
		}
	}

	/// <summary>
	/// A label of two lines is typed and printed as 'a\nb' on one line.
	/// </summary>
	private static string Unescape(string s) { return s.Replace("\\n", "\n"); }
	private static string Escape(string s) { return s.Replace("\n", "\\n"); }

	private bool OnScreen(string kind, string text)
	{
		foreach (GUI.Control c in GUI.drawn)
			if (c.kind == kind && c.text == Unescape(text)) return true;
		output.WriteLine("no " + kind + " '" + text + "' on the screen");
		return false;
	}

	private static float[] Numbers(string s, int n)
	{
		// Doubled spaces are ignored. A wrong word count, or any word that is not a number, gives
		// null.
		string[] p = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (p.Length != n) return null;
		float[] f = new float[n];
		for (int i = 0; i < n; i++)
			if (!float.TryParse(p[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f[i])) return null;
		return f;
	}

	/// An object by its name or by the name of a script it carries.
	private static GameObject FindObject(string name)
	{
		// Among objects sharing a name, the first in Engine.Objects wins.
		foreach (GameObject go in Engine.Objects())
			if (go.name == name || go.GetComponent(name) != null) return go;
		return null;
	}

	private void PrintState()
	{
		Context ctx = Context.getContext();
		GameObject m = ctx.modelObject;
		if (m == null) { output.WriteLine("no model"); return; }
		// Without a rigidbody, velocity and spin print "-" and speed prints 0.
		Rigidbody b = m.rigidbody;
		ModelControl mc = m.GetComponent<ModelControl>();
		// Spin is the angular velocity turned into the model's own axes by
		// InverseTransformDirection. It takes index {7} although it is printed before rpm.
		output.WriteLine(string.Format(CultureInfo.InvariantCulture, "model {0} position={1} rotation={2} velocity={3} speed={4:0.00} m/s spin={7} rpm={5:0.00} crashFlag={6}",
			ctx.curItem == null ? "?" : ctx.curItem.title, F(m.transform.position), F(m.transform.eulerAngles),
			b == null ? "-" : F(b.velocity), b == null ? 0f : b.velocity.magnitude, mc == null ? 0f : mc.rpm, ctx.crashFlag, b == null ? "-" : F(m.transform.InverseTransformDirection(b.angularVelocity))));
	}

	private static string F(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z); }

	private static Collider FindCollider(string name)
	{
		foreach (GameObject go in Engine.Objects())
			if (go.name == name && go.collider != null) return go.collider;
		return null;
	}

	private void PrintObjects()
	{
		foreach (GameObject go in Engine.Objects())
		{
			string scripts = string.Empty;
			foreach (Component c in go.GetComponents<Component>())
				if (!(c is Transform)) scripts += " " + c.GetType().Name;
			string shader = go.renderer != null && go.renderer.sharedMaterial != null ? " shader=" + go.renderer.sharedMaterial.shader.name : string.Empty;
			output.WriteLine(go.name + " position=" + go.transform.position + " rotation=" + go.transform.eulerAngles + scripts + shader);
		}
	}

	public void PrintScreen()
	{
		// Scenes.Name falls back to the number for a level outside its list.
		output.WriteLine("-- " + Scenes.Name(Application.loadedLevel) + " level, frame " + Time.frameCount + " --");
		foreach (GUI.Control c in GUI.drawn)
		{
			string v = c.value == null ? string.Empty : " = " + Escape(c.value);
			// The kind is padded to nine characters so the texts line up, and the rect is rounded
			// to whole pixels.
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-9} '{1}'{2}  at ({3:0},{4:0} {5:0}x{6:0})",
				c.kind, Escape(c.text), v, c.rect.x, c.rect.y, c.rect.width, c.rect.height));
		}
	}
}
