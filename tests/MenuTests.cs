/*
 * Drives the main menu through the shell's Run commands and checks the Context and PurchaseMenu
 * values each click leaves behind. It covers the catalog buttons, control rates, controller modes
 * and their help, wind presets, camera views, the external link, start and exit. Context values
 * set directly between Run calls are picked up at the next "load menu".
 */
using UnityEngine;
using Xunit;

// The main menu level and its settings screens.
public class MenuTests : Scene
{
	/// <summary>
	/// A property, not a field, so each access calls Context.getContext() again rather than keeping
	/// one instance.
	/// </summary>
	private Context ctx { get { return Context.getContext(); } }

	[Fact]
	public void ModelAndFieldOpenTheCatalogOnTheirCategory()
	{
		Run("load menu", "click Model: Coaxial Heli");
		Assert.Equal(Context.LEVEL_PURCHASE, Application.loadedLevel);
		Assert.Equal(Context.CONTENT_TYPE_MODEL, PurchaseMenu.type);
		Assert.Equal(Context.APP_SAILING_TYPE_LAND, PurchaseMenu.modelType);
		// Set before the reload so the Field button reads "Field: Lake", the label the next click
		// names.
		ctx.curLandscape = 3;     // the lake
		Run("load menu", "click Field: Lake");
		Assert.Equal(Context.CONTENT_TYPE_LAND, PurchaseMenu.type);
		Assert.Equal(Context.APP_SAILING_TYPE_WATER, PurchaseMenu.modelType);
		Assert.Contains("'Lake'", Run("screen"));
	}

	[Fact]
	public void ControlRatesOfferTwoSkillsAndTheThirdIsRestrictedInTheFreeVersion()
	{
		Run("load menu", "click Control rates: Medium", "click Low");
		Assert.Equal(1, ctx.curSkill);
		// High is the restricted option: it brings up the free-version notice and leaves curSkill
		// at the 1 that Low set.
		string restricted = Run("click Control rates: Low", "click High");
		Assert.Contains("Disabled in the free version", restricted);
		Assert.Equal(1, ctx.curSkill);
		Assert.Contains("'Control rates: Low'", Run("click Disabled in the free version. Tap to continue."));
	}

	[Fact]
	public void ControllerModesAndTheirHelpAndThrottleSidesForBoats()
	{
		Run("load menu");
		for (int mode = 1; mode <= 4; mode++)
		{
			// The open button shows the current mode's number, so its label is built from
			// ctx.controlMode before the new mode is picked.
			Run("click Controller: Mode" + ctx.controlMode, "click Controller: Mode" + mode);
			Assert.Equal(mode, ctx.controlMode);
			string help = Run("click Controls Help");
			// Modes 1 and 3 put the elevator on the stick this help describes, and modes 2 and 4
			// put the throttle there.
			Assert.Contains(mode == 1 || mode == 3 ? "Up/Down - Elevator" : "Up/Down - Throttle", help);
			Run("click Go Back");
		}
		ctx.curModel = 2;       // the boat
		Run("load menu", "click Throttle on Right", "click Throttle on Left");
		Assert.Equal(6f, ctx.controlModeBoat);
		Assert.Contains("Throttle Control Area", Run("click Controls Help"));
	}

	[Fact]
	public void WindPresetsShowTheirDescriptionTakeStrengthAndDirectionAndSelectOrCancel()
	{
		Run("load menu", "click Wind: No Wind");
		// frames 1 lets the preset's description appear before the screen is dumped.
		string preset = Run("click Strong Wind", "frames 1", "screen");
		Assert.Contains("'Strenght: 100%'", preset);
		// Slider 1 is strength in percent, so 150 gives windCoef 1.5, and slider 2 sets windDir in
		// degrees.
		Run("slide 1 150", "slide 2 -90");
		Assert.Equal(1.5f, ctx.windCoef);
		Assert.Equal(-90f, ctx.windDir);
		// Cancel keeps curWind at 0 even though the sliders have already written windCoef and
		// windDir.
		Assert.Contains("'Wind: No Wind'", Run("click Cancel"));
		Assert.Equal(0, ctx.curWind);
		Run("click Wind: No Wind", "click Gusty Day", "frames 1");
		Assert.Contains("Gusty Day", Run("screen"));
		Assert.Contains("'Wind: Gusty Day'", Run("click Select"));
		Assert.Equal(3, ctx.curWind);
		Run("click Wind: Gusty Day", "toggle Show Windsock ON");
		Assert.False(ctx.showWindsock);
	}

	[Fact]
	public void CameraViewsForAirAndWaterModelsAndTheCloseUpToggle()
	{
		// An air model lists Top View but not Far Chase, and the car further down shows the
		// reverse.
		string air = Run("load menu", "click Camera: Pilot View");
		Assert.Contains("'Top View'", air);
		Assert.DoesNotContain("'Far Chase'", air);
		Run("click Chase View");
		Assert.Equal(Context.CM_OBJECT1, ctx.camMode);
		Run("click Camera: Chase View", "toggle Close UP Camera ON");
		Assert.False(ctx.showCloseCam);
		ctx.curModel = 3;       // the car: chase view becomes the onboard twin
		string land = Run("load menu", "click Camera: Onboard View");
		Assert.Contains("'Far Chase'", land);
		Assert.DoesNotContain("'Top View'", land);
	}

	[Fact]
	public void OurSimulatorsStartAndEscape()
	{
		Assert.Contains("OpenURL: http://rcsims.example", Run("load menu", "click Our Simulators"));
		Assert.Contains("'Exit'", Run("key Escape"));
		Run("click Back", "click Start");
		Assert.Equal(Context.LEVEL_PLAY, Application.loadedLevel);
		Assert.Equal("Coaxial Heli", ctx.curItem.title);
		// One frame runs after the Exit click before Engine.quit is read.
		Run("load menu", "key Escape", "click Exit", "frames 1");
		Assert.True(Engine.quit);
	}
}
