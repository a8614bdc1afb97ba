/*
 * Tests drive the catalog screens with text commands given to Run and check the returned screen
 * text, where each shown label appears in single quotes, along with item states and the loaded
 * level. They step through items within a category and across the category buttons, pick a field
 * and watch the model follow, and order items with Billing.paid unset and set. They also download,
 * retry and cancel, and edit the server's models.txt and the loadContent preference to see when
 * the list reloads.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The catalog of models and fields and its store.
public class CatalogTests : Store
{
	/// <summary>
	/// The helis are items 0, 4 and 6 (Coaxial, Scout, Broken), so Next from 0 gives 4, Previous
	/// gives 0 again, and a second Previous wraps to 6.
	/// </summary>
	[Fact]
	public void ItemsShowTitleDescriptionAndStatusAndStepWithinTheirCategory()
	{
		string heli = Catalog("Model: Coaxial Heli");
		Assert.Contains("'Coaxial Heli'", heli);
		Assert.Contains("'A stable coaxial helicopter for the first flights.'", heli);
		Assert.Contains("'Status: Ready\\n'", heli);
		Assert.Contains("'Scout Heli'", Run("click Next"));
		Assert.Contains("'Status: In Store\\n'", Run("screen"));
		Assert.Contains("'Coaxial Heli'", Run("click Previous"));
		Assert.Contains("'Broken Heli'", Run("click Previous"));
		Assert.Contains("'Trainer Plane'", Run("click Planes"));
		Assert.Contains("'Glider'", Run("click Next"));
		Assert.Contains("'Racing Boat'", Run("click Boats"));
		// Boats holds only Racing Boat, so Next stays on it.
		Assert.Contains("'Racing Boat'", Run("click Next"));
		Assert.Contains("'Buggy 2WD'", Run("click Cars"));
		Run("click Main\\nMenu");
		Assert.Equal(Context.LEVEL_MENU, Application.loadedLevel);
	}

	/// <summary>
	/// The plane fields wrap after three: Flat, Balloon, Mountain, then Flat again.
	/// </summary>
	[Fact]
	public void FieldsStepWithinTheFourFieldCategoriesAndSelectingOneFitsTheModel()
	{
		Catalog("Field: Flat Field");
		Assert.Contains("'Balloon Field'", Run("click Next"));
		Assert.Contains("'Mountain Field'", Run("click Next"));
		Assert.Contains("'Flat Field'", Run("click Next"));
		Assert.Contains("'Indoor Hall'", Run("click Heli Only Fields"));
		Assert.Contains("'Lake'", Run("click Boat Fields"));
		Assert.Contains("'Race Track'", Run("click Car Fields"));
		// Select returns to the menu with the car field chosen, and the model has moved to Buggy
		// 2WD, the one that fits it.
		string menu = Run("click Select");
		Assert.Contains("'Field: Race Track'", menu);
		Assert.Contains("'Model: Buggy 2WD'", menu);
		// A heli chosen while Race Track is the field brings back Flat Field.
		Run("click Model: Buggy 2WD", "click Helis", "click Previous", "click Select");
		Assert.Equal("Flat Field", ctx.getLandGameItem(ctx.curLandscape).title);
	}

	/// <summary>
	/// Unpaid, the order shows Ordering..., then Buy again after 60 frames, while Scout Heli (item
	/// 4) stays not ready, also after All Helis.
	/// </summary>
	[Fact]
	public void BuyingUnpaidOrdersAndReturnsToTheStoreAndEscapeLeaves()
	{
		Catalog("Model: Coaxial Heli");
		Assert.Contains("'Ordering...'", Run("click Next", "click Buy"));
		Run("frames 60");
		Assert.Contains("'Buy'", Run("screen"));
		Assert.Equal(Context.GS_NOT_READY, ctx.modelItems[4].state);
		Run("click All Helis", "frames 5");
		Assert.Equal(Context.GS_NOT_READY, ctx.modelItems[4].state);
		Assert.Contains("'Restore\\nRequested'", Run("click Restore\\nPurchases"));
		Run("key Escape");
		Assert.Equal(Context.LEVEL_MENU, Application.loadedLevel);
	}

	/// <summary>
	/// Paid, Scout Heli downloads to Ready, offers Select and turns getUse on.
	/// </summary>
	[Fact]
	public void PaidItemsDownloadToReadyAndAFailedDownloadOffersRetry()
	{
		Billing.paid = true;
		Catalog("Model: Coaxial Heli");
		Run("click Next", "click Buy");
		Until(() => Run("screen").Contains("'Status: Ready\\n'"));
		Assert.Contains("'Select'", Run("screen"));
		Assert.Equal(Context.GS_READY, ctx.modelItems[4].state);
		Assert.True(ctx.getUse());

		// Next from Scout Heli is Broken Heli, whose download fails on the first try and again
		// after Retry.
		Run("click Next", "click Buy");
		Until(() => Run("screen").Contains("Download Failed"));
		Assert.Contains("'Retry'", Run("screen"));
		Run("click Retry");
		Until(() => Run("screen").Contains("Download Failed"));

		// All Planes, paid, brings Glider (item 5) to Ready.
		Run("click Planes", "click Next", "click All Planes");
		Until(() => ctx.modelItems[5].state == Context.GS_READY);
	}

	/// <summary>
	/// The download is caught in the downloading state; Cancel then offers Retry and leaves
	/// ctx.dStarted at 0.
	/// </summary>
	[Fact]
	public void CancelAbandonsARunningDownload()
	{
		Billing.paid = true;
		holdObjects = true;
		Serve();
		Catalog("Model: Coaxial Heli");
		Run("click Next", "click Buy");
		Until(() => ctx.modelItems[4].state == Context.GS_DOWNLOADING);
		Run("frames 2");
		string cancelled = Run("click Cancel");
		Assert.Contains("Download Cancelled", cancelled);
		Assert.Contains("'Retry'", cancelled);
		Assert.Equal(0, ctx.dStarted);
	}

	/// <summary>
	/// After the first visit, an item appended to models.txt stays unseen on the next visit on the
	/// same day.
	/// </summary>
	[Fact]
	public void TheContentIsReloadedOnceADayWhenTheServerChanged()
	{
		Run("load menu", "click Model: Coaxial Heli", "click Main\nMenu");
		File.AppendAllText(Path.Combine(server, "models.txt"), "store.heli.new helis/Scout\n");
		Run("click Model: Coaxial Heli");
		Assert.Null(GameItem.getItemById(ctx.modelItems, "store.heli.new"));
		// Dating the last load two days back makes the next visit reload and find the new item.
		PlayerPrefs.SetString("loadContent", DateTime.Now.AddDays(-2).ToString());
		Run("click Main\\nMenu", "click Model: Coaxial Heli");
		Assert.NotNull(GameItem.getItemById(ctx.modelItems, "store.heli.new"));
	}

	/// <summary>
	/// A downloaded model Mine joins the end of modelItems and becomes the current one before the
	/// server list grows.
	/// </summary>
	[Fact]
	public void AReloadOfAGrownListKeepsTheChosenProductAndARestartStartsOnTheFirst()
	{
		Directory.CreateDirectory(Path.Combine(data, "Mine"));
		File.WriteAllText(Path.Combine(data, "Mine/productId.txt"), "mine");
		File.WriteAllText(Path.Combine(data, "Mine/params.txt"), "title Mine\nconentType 1\n");
		ctx.loadDownloadedModels();
		ctx.curModel = ctx.modelItems.Length - 1;
		File.AppendAllText(Path.Combine(server, "models.txt"), "store.heli.new helis/Scout\n");
		// The reload moves the item indices, so the check goes by productIdentifier: curModel
		// still names mine.
		Assert.True(ctx.reloadContent());
		Assert.Equal("mine", ctx.getModelGameItem(ctx.curModel).productIdentifier);
		ctx.curLandscape = 2;
		Run("frames 1");
		Engine.Reset();                          // a restart starts on the first model and field
		Assert.Equal(new[] { 0, 0 }, new[] { ctx.curModel, ctx.curLandscape });
	}

	/// <summary>
	/// The first order is ended (OS_NONE) when the second one starts, and only the second is
	/// ordering.
	/// </summary>
	[Fact]
	public void ASecondOrderFinishesThePendingOneFirst()
	{
		Run("load menu");
		ctx.purchaseItem(ctx.modelItems[4]);
		ctx.purchaseItem(ctx.modelItems[5]);
		Assert.Equal(Context.OS_NONE, ctx.modelItems[4].orderState);
		Assert.Equal(Context.OS_ORDERING, ctx.modelItems[5].orderState);
	}
}
