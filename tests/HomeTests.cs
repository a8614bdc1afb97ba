/*
 * Drives the home level's buttons and its exit screen through Run commands, checking the screen
 * text, the loaded level and the Engine's quit flag.
 */
using UnityEngine;
using Xunit;

public class HomeTests : Scene
{
	[Fact]
	public void EachModelKindOpensTheMenuOnAModelOfThatKindAndAFieldForIt()
	{
		string[] kinds = { "Planes", "Helis", "Boats" }, models = { "Trainer Plane", "Coaxial Heli", "Racing Boat" };
		for (int i = 0; i < kinds.Length; i++)
		{
			Assert.Contains("'" + kinds[i] + "'", Run("load home"));
			string menu = Run("click " + kinds[i]);
			Assert.Equal(Context.LEVEL_MENU, Application.loadedLevel);
			Assert.Contains("'Model: " + models[i] + "'", menu);
		}
		// The loop ends on Boats, so the menu shows the field chosen for a boat.
		Assert.Contains("'Field: Lake'", Run("screen"));
	}

	[Fact]
	public void EscapeShowsTheExitScreenWhoseAdOpensItsUrlAndQuits()
	{
		Run("load home");
		string exit = Run("key Escape");
		Assert.Contains("'Back'", exit);
		Assert.Contains("'Quit'", exit);
		Assert.DoesNotContain("'Planes'", exit);
		// The screen dump shows line breaks as \n, so the ad text is escaped the same way before
		// it is searched for.
		string ad = Context.getContext().addText.Replace("\n", "\\n");
		Assert.Contains(ad, exit);

		// Clicking the ad must log the open of the ad's address and end the program.
		string after = Run("click " + ad);
		Assert.Contains("OpenURL: " + Context.getContext().addURL, after);
		Assert.True(Engine.quit);
	}

	[Fact]
	public void BackLeavesTheExitScreenAndQuitEndsTheProgramBothPointingTheFreeVersionToTheStore()
	{
		Run("load home", "key Escape");
		string back = Run("click Back");
		// Leaving the exit screen also opens the store address, but does not quit.
		Assert.Contains("OpenURL: " + Context.getContext().evneroAndroidURL, back);
		Assert.DoesNotContain("'Quit'", back);
		Assert.Contains("'Planes'", back);
		Assert.False(Engine.quit);

		string quit = Run("key Escape", "click Quit");
		Assert.Contains("OpenURL: " + Context.getContext().evneroAndroidURL, quit);
		Assert.True(Engine.quit);
	}
}
