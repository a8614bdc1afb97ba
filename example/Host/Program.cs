// The host: does the Unity engine's part for the game. It builds each level's scene (Scenes.cs),
// starts at the home level (or the level named on the command line) and reads typed commands
// from standard input (Shell.cs).
//   mono example/Host/bin/Debug/net48/Host.exe [level] [-v] [--data <folder>] [--android]
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string level = "home";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "-v") Debug.logHandler = s => Console.WriteLine("log: " + s);
			else if (args[i] == "--data" && i + 1 < args.Length) Application.persistentDataPath = args[++i];
			else if (args[i] == "--android") Application.platform = RuntimePlatform.Android;
			else level = args[i];
		}
		if (Scenes.Level(level) < 0)
		{
			Console.WriteLine("no level '" + level + "'");
			return 1;
		}
		Shell shell = new Shell(Console.Out, true);
		shell.Execute("load " + level);
		Console.WriteLine("Type 'help' for the commands.");
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
			if (!shell.Execute(line)) break;
		return 0;
	}
}
