using UnityEngine;
using Xunit;

public class HomeTests : Scene
{
	[Fact]
	public void EachModelKindLoadsTheMenuLevel()
	{
		foreach (string kind in new[] { "Planes", "Helis", "Boats" })
		{
			Assert.Contains("'" + kind + "'", Run("load home"));
			Run("click " + kind);
			Assert.Equal(Context.LEVEL_MENU, Application.loadedLevel);
		}
	}

	[Fact]
	public void EscapeShowsTheExitScreenWhoseAdOpensItsUrlAndQuits()
	{
		Run("load home");
		string exit = Run("key Escape");
		Assert.Contains("'Back'", exit);
		Assert.Contains("'Quit'", exit);
		Assert.DoesNotContain("'Planes'", exit);
		string ad = Context.getContext().addText.Replace("\n", "\\n");
		Assert.Contains(ad, exit);

		string after = Run("click " + ad);
		Assert.Contains("OpenURL: " + Context.getContext().addURL, after);
		Assert.True(Engine.quit);
	}

	[Fact]
	public void BackLeavesTheExitScreenAndQuitEndsTheProgramBothPointingTheFreeVersionToTheStore()
	{
		Run("load home", "key Escape");
		string back = Run("click Back");
		Assert.Contains("OpenURL: " + Context.getContext().evneroAndroidURL, back);
		Assert.DoesNotContain("'Quit'", back);
		Assert.False(Engine.quit);

		string quit = Run("key Escape", "click Quit");
		Assert.Contains("OpenURL: " + Context.getContext().evneroAndroidURL, quit);
		Assert.True(Engine.quit);
	}
}
