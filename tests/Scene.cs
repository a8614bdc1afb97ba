// Test helper: a fresh engine, persistent folder and Context for each test, and the host's shell
// to drive the levels as a player would.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Scene : IDisposable
{
	protected readonly StringWriter output = new StringWriter();
	protected readonly Shell shell;
	protected readonly string data;

	protected Scene()
	{
		Engine.Reset();
		Scenes.boats = false;
		data = Path.Combine(Path.GetTempPath(), "rcsim-test-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = data;
		Console.SetOut(output);
		shell = new Shell(output, false);
	}

	/// Runs the host's commands and returns what they printed.
	protected string Run(params string[] commands)
	{
		output.GetStringBuilder().Clear();
		foreach (string c in commands) shell.Execute(c);
		return output.ToString();
	}

	protected static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		try { Directory.Delete(data, true); } catch (IOException) { }
	}
}
