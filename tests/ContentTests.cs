/*
 * Tests the catalog rules directly on Context, GameItem and ModelLoader, without the menu screens.
 * Item and Field build installed items from one conentType line or from the four land flags. The
 * tests check how getNext and getPrev step through these by category, how a chosen field or model
 * brings a fitting partner, what the product lists and params load to, and how webDownload sets
 * states. They also check that Unzip keeps entries inside its target and how purchases act unpaid
 * and paid.
 */
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

// The rules of the catalog: categories, fitting models and fields, params, downloads, unzip,
// purchases.
public class ContentTests : Store
{
	/// <summary>
	/// An installed model whose only param is its conentType, with the showState given.
	/// </summary>
	private static GameItem Item(int mType, float show)
	{
		GameItem g = new GameItem();
		g.paramLines = new[] { "conentType " + mType };
		g.loadParams();
		g.showState = show;
		g.state = Context.GS_INSTALLED;
		return g;
	}

	/// <summary>
	/// An installed, shown field carrying just the four land flags.
	/// </summary>
	private static GameItem Field(int plane, int heli, int boat, int car)
	{
		GameItem g = new GameItem();
		g.paramLines = new[] { "landPlaneFlag " + plane, "landHeliFlag " + heli, "landBoatFlag " + boat, "landCarFlag " + car };
		g.loadParams();
		g.showState = 1;
		g.state = Context.GS_INSTALLED;
		return g;
	}

	/// <summary>
	/// With LAND, getNext from 0 passes item 1 (another conentType) and item 2 (showState 3) to
	/// reach 3, and from 3 it wraps back to 0. getPrev from 0 wraps to 3. A start of -1 gives the
	/// first match, item 1 for AIR.
	/// </summary>
	[Fact]
	public void NextAndPreviousSkipOtherCategoriesAndHiddenItemsAndWrap()
	{
		GameItem[] models = { Item(1, 1), Item(2, 1), Item(1, 3), Item(1, 1), Item(3, 1) };
		Assert.Equal(3, Context.getNext(models, 0, 0, Context.APP_SAILING_TYPE_LAND));
		Assert.Equal(0, Context.getNext(models, 3, 0, Context.APP_SAILING_TYPE_LAND));
		Assert.Equal(3, Context.getPrev(models, 0, 0, Context.APP_SAILING_TYPE_LAND));
		Assert.Equal(1, Context.getNext(models, -1, 0, Context.APP_SAILING_TYPE_AIR));
		Assert.Equal(2, Context.getNext(models, 2, 0, Context.APP_SAILING_TYPE_RALL));
		// The fields are heli only, plane and heli, boat, and car. LAND passes field 0 and stops
		// at 1, the one with the plane flag. WATER and RALL reach the boat and car fields.
		GameItem[] fields = { Field(0, 1, 0, 0), Field(1, 1, 0, 0), Field(0, 0, 1, 0), Field(0, 0, 0, 1) };
		Assert.Equal(0, Context.getNext(fields, 3, 1, Context.APP_SAILING_TYPE_AIR));
		Assert.Equal(1, Context.getNext(fields, 3, 1, Context.APP_SAILING_TYPE_LAND));
		Assert.Equal(2, Context.getPrev(fields, 0, 1, Context.APP_SAILING_TYPE_WATER));
		Assert.Equal(3, Context.getPrev(fields, 0, 1, Context.APP_SAILING_TYPE_RALL));
	}

	[Fact]
	public void AChosenFieldOrModelBringsAFittingOtherOnlyWhenTheCurrentOneDoesNotFit()
	{
		// The heli fits the hall, so it is kept; the lake then swaps it for the boat, and the hall
		// swaps the plane's field for Flat Field.
		ctx.curModel = 0;         // heli
		ctx.curLandscape = 2;     // heli-only hall
		ctx.getProperModel();
		Assert.Equal(0, ctx.curModel);
		ctx.curLandscape = 3;     // lake
		ctx.getProperModel();
		Assert.Equal("Racing Boat", ctx.getModelGameItem(ctx.curModel).title);
		ctx.curModel = 1;         // plane: the hall has no plane flag
		ctx.curLandscape = 2;
		ctx.getProperLandscape();
		Assert.Equal("Flat Field", ctx.getLandGameItem(ctx.curLandscape).title);
	}

	[Fact]
	public void ProductListsAndParamsGiveTheItems()
	{
		// Items 0 to 3 come from resources (loadMethod 0), with a path in resourceTable. Item 5 is
		// a store item (loadMethod 2), not ready until downloaded.
		Assert.Equal(new[] { "Coaxial Heli", "Trainer Plane", "Racing Boat", "Buggy 2WD", "Scout Heli", "Glider", "Broken Heli" },
			System.Array.ConvertAll(ctx.modelItems, g => g.title));
		GameItem boat = ctx.modelItems[2];
		Assert.Equal(Context.M_BOAT, boat.mType);
		Assert.Equal(0f, boat.loadMethod);
		Assert.Equal("models/ModelBoats/Rebel/", ctx.resourceTable["com.wellafen.boat2.boat1"]);
		GameItem store = ctx.modelItems[5];
		Assert.Equal(Context.M_PLANE, store.mType);
		Assert.Equal(2f, store.loadMethod);
		Assert.Equal(Context.GS_NOT_READY, store.state);
		// A field with all four flags 0 and a model with no flags both end up with flags that sum
		// to 4.
		GameItem noFlags = Field(0, 0, 0, 0);
		Assert.Equal(4f, noFlags.landBoatFlag + noFlags.landCarFlag + noFlags.landHeliFlag + noFlags.landPlaneFlag);
		GameItem unflagged = Item(0, 1);
		Assert.Equal(4f, unflagged.landBoatFlag + unflagged.landCarFlag + unflagged.landHeliFlag + unflagged.landPlaneFlag);
		// The empty line does not stop the reading: b is still found after it.
		GameItem cut = new GameItem();
		cut.paramLines = new[] { "a 1", "", "b 2" };
		Assert.Equal(2f, cut.getParamNum("b"));
	}

	[Fact]
	public void DownloadsSetTheItemStates()
	{
		// Both downloads run together on a plain MonoBehaviour host. Scout ends Ready with its
		// object built and cached in data, and Broken ends Failed.
		GameItem scout = ctx.modelItems[4], broken = ctx.modelItems[6];
		GameObject host = new GameObject("downloads");
		MonoBehaviour runner = host.AddComponent<MenuRunner>();
		scout.state = broken.state = Context.GS_DOWNLOADING;
		runner.StartCoroutine(scout.webDownload(ctx.webAddress, ctx.appID, "object.unity3d", 2));
		runner.StartCoroutine(broken.webDownload(ctx.webAddress, ctx.appID, "object.unity3d", 2));
		Until(() => scout.state == Context.GS_READY && broken.state == Context.GS_FAILED);
		Assert.NotNull(scout.gobj);
		Assert.True(File.Exists(Path.Combine(data, "rcsim.store.heli.scout.object.unity3d")));
		// An image download from a location with nothing there ends with showState 3.
		broken.productLocation = "nowhere";
		broken.showState = Context.IMG_REQUESTED;
		runner.StartCoroutine(broken.webDownload(ctx.webAddress, ctx.appID, "image.png", 1));
		Until(() => broken.showState == 3);
	}

	/// <summary>
	/// Empty: it exists only to run the coroutines.
	/// </summary>
	private class MenuRunner : MonoBehaviour { }

	[Fact]
	public void UnzipKeepsEntriesInsideTheTargetFolder()
	{
		// The second entry climbs out of the folder it is unpacked into.
		string zip = Path.Combine(data, "evil.zip");
		using (ZipOutputStream z = new ZipOutputStream(File.Create(zip)))
		{
			foreach (string name in new[] { "Model/params.txt", "../escaped.txt" })
			{
				z.PutNextEntry(new ZipEntry(name));
				byte[] b = System.Text.Encoding.ASCII.GetBytes("x");
				z.Write(b, 0, b.Length);
			}
		}
		// It ends with a slash because the check below appends Model/params.txt straight onto it.
		string target = Path.Combine(data, "target") + "/";
		Directory.CreateDirectory(target);
		// Unzip returns the top folder, Model, and writes nothing beside the target.
		Assert.Equal("Model", new ModelLoader().Unzip(target, zip));
		Assert.True(File.Exists(target + "Model/params.txt"));
		Assert.False(File.Exists(Path.Combine(data, "escaped.txt")));
		Assert.ThrowsAny<System.Exception>(() => new ModelLoader().DownloadAndUnzip("file://" + Path.Combine(data, "missing.zip"), target));
	}

	/// <summary>
	/// Unpaid, the three purchases change nothing: run time, payOption1, Scout's state, the pack
	/// offers and the version all stay.
	/// </summary>
	[Fact]
	public void PurchasesChangeNothingUnpaidAndDeliverWhenPaid()
	{
		Run("load menu");
		float runTime = (float)ctx.getRunTimeTS().TotalSeconds;
		ctx.purchaseSpecialItem(ctx.oneHourTime);
		ctx.purchaseSpecialItem(ctx.unlimitedTime);
		ctx.purchaseSpecialItem(ctx.getPackOfferID()[0]);
		Assert.Equal(runTime, (float)ctx.getRunTimeTS().TotalSeconds);
		Assert.Equal(1f, ctx.payOption1);
		Assert.Equal(Context.GS_NOT_READY, ctx.modelItems[4].state);
		Assert.Equal(new[] { true, true }, ctx.getPackOffer());
		Assert.NotEqual(Context.VER_PAID, ctx.version);

		Billing.paid = true;
		// Paid, one hour adds 3600 s to the run time and sets the wait time to -999.
		ctx.setWaitTime(100);
		ctx.purchaseSpecialItem(ctx.oneHourTime);
		Assert.Equal(runTime + 3600, (float)ctx.getRunTimeTS().TotalSeconds);
		Assert.Equal(-999f, ctx.getWaitTime());
		ctx.purchaseSpecialItem(ctx.unlimitedTime);
		Assert.Equal(0f, ctx.payOption1);
		// The first pack offer covers items 4 and 6 but not 5, and it turns its own flag off.
		ctx.purchaseSpecialItem(ctx.getPackOfferID()[0]);
		Assert.Equal(Context.GS_WAITING, ctx.modelItems[4].state);
		Assert.Equal(Context.GS_WAITING, ctx.modelItems[6].state);
		Assert.Equal(Context.GS_NOT_READY, ctx.modelItems[5].state);
		Assert.Equal(new[] { false, true }, ctx.getPackOffer());
		// After Glider's product is bought through Billing and the game restarts, the menu finds
		// getUse on.
		Billing.Purchase(ctx.modelItems[5].productIdentifier);
		Engine.Reset();
		Run("load menu");
		Assert.True(ctx.getUse());
	}
}
