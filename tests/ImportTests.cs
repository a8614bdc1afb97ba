/*
 * Imports the sample heli from a zip, either served from this machine by the Store base or read
 * from a file path. The test then follows the import level through purchase and selection into a
 * flight. The import runs on its own thread, so the tests wait with Until or with frames plus real
 * sleeps.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

// The import of a model from a zip file.
public class ImportTests : Store
{
	private string Zip()
	{
		string zips = Path.Combine(server, "zips");
		Directory.CreateDirectory(zips);
		Copy(Path.Combine(Application.dataPath, "../tests/data/SampleHeli"), Path.Combine(data, "src/SampleHeli"));
		// The zip is made from the src folder, recursively, so the archive holds a SampleHeli
		// folder.
		new FastZip().CreateZip(Path.Combine(zips, "SampleHeli.zip"), Path.Combine(data, "src"), true, null);
		return zips;
	}

	[Fact]
	public void AZipFromAnAddressOnThisMachineBecomesAModelThatFlies()
	{
		Zip();
		string url = Serve() + "/zips/SampleHeli.zip";
		Run("load import", "type " + url, "click Import");
		Until(() => Application.loadedLevel == Context.LEVEL_PURCHASE);
		Assert.True(File.Exists(Path.Combine(data, "SampleHeli/data/body.ac")));
		// The product id written beside the files is the folder name, not the sample. id that
		// Flight writes.
		Assert.Equal("SampleHeli", File.ReadAllText(Path.Combine(data, "SampleHeli/productId.txt")));
		Until(() => Run("screen").Contains("'Coaxial Heli'"));
		string title = string.Empty;
		// The purchase list is stepped with Next at most five times to reach the imported model.
		for (int i = 0; i < 5 && !title.Contains("'Sample Heli'"); i++) title = Run("click Next");
		Assert.Contains("'Sample Heli'", title);
		Run("click Select", "click Start", "axis Throttle 1", "frames 100");
		Assert.Equal("Sample Heli", ctx.curItem.title);
		Assert.True(ctx.modelObject.transform.position.y > 2f);
	}

	[Fact]
	public void AMissingFileKeepsTheImportRunningUntilCancelAndBadTextDoesNothing()
	{
		string zips = Zip();
		// An empty address and one without a slash leave the import screen unchanged.
		Run("load import", "click Import");
		Assert.Contains("'Import'", Run("screen"));
		Run("type noslash", "click Import");
		Assert.Contains("'Import'", Run("screen"));
		Run("type file://" + zips + "/missing.zip", "click Import");
		// Real sleeps between frames give the import thread time to fail on the missing file; the
		// screen must still offer Cancel.
		for (int i = 0; i < 20; i++) { Run("frames 1"); System.Threading.Thread.Sleep(10); }
		Assert.Contains("'Cancel'", Run("screen"));
		Assert.Contains("'Import'", Run("click Cancel"));
		Run("click Back");
		Assert.Equal(Context.LEVEL_MENU, Application.loadedLevel);
	}
}
