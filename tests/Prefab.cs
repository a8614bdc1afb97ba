// Test helper: the play level with a built-in model chosen. Its prefab is a blank placeholder
// here, so the test removes it and sets the model up as its prefab would.
using System;
using UnityEngine;

public abstract class Prefab : Scene
{
	protected Context ctx { get { return Context.getContext(); } }

	protected void Play(string title)
	{
		ctx.curModel = Array.FindIndex(ctx.modelItems, g => g.title == title);
		Run("load play");
		UnityEngine.Object.DestroyImmediate(ctx.modelObject);
	}
}
