// Test helper: the sample model copied into the persistent data folder as the import job leaves
// it (productId.txt beside its files), and the play level loaded with it.
using System.IO;
using UnityEngine;

public abstract class Flight : Scene
{
	protected static string DataFolder { get { return Path.GetFullPath(Path.Combine(Application.dataPath, "../tests/data")); } }

	protected Context ctx { get { return Context.getContext(); } }
	protected GameObject model { get { return ctx.modelObject; } }
	protected Rigidbody body { get { return ctx.modelObject.rigidbody; } }

	protected void Install(string name)
	{
		Copy(Path.Combine(DataFolder, name), Path.Combine(data, name));
		File.WriteAllText(Path.Combine(data, name + "/productId.txt"), "sample." + name);
	}

	private static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	/// The sample heli on the flat field.
	protected void Fly(params string[] commands)
	{
		Install("SampleHeli");
		Run("load play");
		Run(commands);
	}
}
