// Test helper: a sample model copied into the persistent data folder as the import job leaves
// it (productId.txt beside its files), chosen, and the play level loaded with it.
using System.IO;
using UnityEngine;

public abstract class Flight : Scene
{
	protected static string DataFolder { get { return Path.GetFullPath(Path.Combine(Application.dataPath, "../tests/data")); } }

	protected Context ctx { get { return Context.getContext(); } }
	protected GameObject model { get { return ctx.modelObject; } }
	protected Rigidbody body { get { return ctx.modelObject.rigidbody; } }

	/// The model installed and chosen.
	protected void Install(string name)
	{
		Copy(Path.Combine(DataFolder, name), Path.Combine(data, name));
		File.WriteAllText(Path.Combine(data, name + "/productId.txt"), "sample." + name);
		ctx.loadDownloadedModels();
		ctx.curModel = System.Array.FindIndex(ctx.modelItems, g => g.productIdentifier == "sample." + name);
	}

	/// The sample heli on the flat field.
	protected void Fly(params string[] commands)
	{
		Install("SampleHeli");
		Run("load play");
		Run(commands);
	}
}
