/*
 * Home screen of the app, drawn with Unity's immediate-mode GUI on a virtual 600x400 canvas that
 * OnGUI scales to the real screen. menuState picks which screen OnGUI draws each frame, and the
 * buttons change it or load another level. The user's choices are written into the shared Context.
 * Quitting is split: the GUI sets exitFlag and the next Update calls Application.Quit.
 */
using UnityEngine;
using System;

public class HomeMenu : MonoBehaviour {
	
	private Context ctx;
	public GameObject landscape;
	
	private bool exitFlag = false;
	/// <summary>
	/// Compared against Context.LEVEL_* constants; the Escape key and the buttons change it.
	/// </summary>
	private float menuState = Context.LEVEL_HOME;
	/// <summary>
	/// All button rectangles are laid out in this 600x400 space and then stretched by the GUI
	/// matrix.
	/// </summary>
	private float natWidth = 600;
	private float natHeight = 400;

	void Awake() {
	}
	
	// Use this for initialization
	void Start () {
		
		// With no context available, the landscape is not created.
		ctx = Context.getContext();
		if(ctx == null)
		{
			return;
		}
		
		GameObject.Instantiate(landscape, new Vector3(0, 0, 0), Quaternion.identity);
		
		// Turns the camera toward a point 4 units ahead of the landscape origin.
		transform.LookAt(new Vector3(0, 0, 4));
		
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
    	{ 
			menuState = Context.LEVEL_EXIT;
    	}
		// Quit is called from Update, one frame after a GUI button sets exitFlag.
		if(exitFlag)
			Application.Quit();
	}
	
	void OnGUI()
	{
		ctx = Context.getContext();
		if(ctx == null)
		{
			return;
		}
		
		// Scales the virtual canvas to the screen: on a 1200x800 screen both axes scale by 2.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0,0,0), Quaternion.identity, new Vector3(Screen.width/natWidth, Screen.height/natHeight, 1));
 		

		if(menuState ==  Context.LEVEL_HOME)
		{
			OnGUI_Main();
		}	
		else if(menuState ==  Context.LEVEL_CTLMODE)
		{
			OnGUI_Controls();
		}	
		else if(menuState ==  Context.LEVEL_CTLHELP)
		{
			OnGUI_ControlsHelp();
		}	
		else if(menuState ==  Context.LEVEL_SKILL)
		{
			OnGUI_Skill();
		}	
		else if(menuState ==  Context.LEVEL_EXIT)
		{
			OnGUI_Exit();
		}	
		
	}
	
	private void OnGUI_Main()
	{
		
		// Each kind button stores the matching model choice in the context before loading the menu
		// level.
		if (GUI.Button(new Rect(getX(0.1f), getY(0.65f), getX(0.2f), getY(0.05f)), "Planes") == true )
		{
			setModelType(Context.M_PLANE);
			Application.LoadLevel(Context.LEVEL_MENU);
		}
		
		if (GUI.Button(new Rect(getX(0.4f), getY(0.65f), getX(0.2f), getY(0.05f)), "Helis") == true )
		{
			setModelType(Context.M_HELI);
			Application.LoadLevel(Context.LEVEL_MENU);
			
		}
		
		if (GUI.Button(new Rect(getX(0.7f), getY(0.65f), getX(0.2f), getY(0.05f)), "Boats") == true )
		{
			setModelType(Context.M_BOAT);
			Application.LoadLevel(Context.LEVEL_MENU);
		}
		
	}
	
	private void OnGUI_Controls()
	{
		
		// Boats get only the two throttle-side choices and return before the four stick modes.
		if(ctx.mType == Context.M_BOAT)
		{
			if(GUI.Button(new Rect(getX(0.1f), getY(0.45f), getX(0.3f), getY(0.1f)), "Throttle on Left") == true)
			{
				// 6 puts the throttle on the left and 5 on the right, matching the help texts
				// below.
				ctx.controlModeBoat = 6;
				menuState = Context.LEVEL_MENU;
			}
			
			if(GUI.Button(new Rect(getX(0.6f), getY(0.45f), getX(0.3f), getY(0.1f)), "Throttle on Right") == true)
			{
				ctx.controlModeBoat = 5;
				menuState = Context.LEVEL_MENU;
			}
			return;
		}
		
		
		if(GUI.Button(new Rect(getX(0.15f), getY(0.2f), getX(0.3f), getY(0.1f)), "Controller: Mode1") == true)
		{
			ctx.controlMode = 1;
			menuState = Context.LEVEL_MENU;
		}
		
		if(GUI.Button(new Rect(getX(0.15f), getY(0.4f), getX(0.3f), getY(0.1f)), "Controller: Mode2") == true)
		{
			ctx.controlMode = 2;
			menuState = Context.LEVEL_MENU;
		}

		if(GUI.Button(new Rect(getX(0.55f), getY(0.2f), getX(0.3f), getY(0.1f)), "Controller: Mode3") == true)
		{
			ctx.controlMode = 3;
			menuState = Context.LEVEL_MENU;
		}
		
		if(GUI.Button(new Rect(getX(0.55f), getY(0.4f), getX(0.3f), getY(0.1f)), "Controller: Mode4") == true)
		{
			ctx.controlMode = 4;
			menuState = Context.LEVEL_MENU;
		}
		
	}
	
	private void OnGUI_ControlsHelp()
	{
		String leftText = string.Empty;
		String rightText = string.Empty;
		String topText = string.Empty;
		
		// The help screen shows the boat layout for controlModeBoat 5 or 6; any other value leaves
		// both side texts empty.
		if(ctx.mType == Context.M_BOAT)
		{
			if(ctx.controlModeBoat == 5)	// on right
			{
				leftText = "Rudder Control Area\n\nSlide sideways controls steering";
				rightText = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
			}
			
			if(ctx.controlModeBoat == 6) // on left
			{
				rightText = "Rudder Control Area\n\nSlide sideways controls steering";
				leftText = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
			}
			
			topText = "RC Boats use Throttle and Rudder.";
			
			if(GUI.Button(new Rect(getX(0.2f), getY(0.1f), getX(0.6f), getY(0.2f)), topText) == true)
			{
				menuState = Context.LEVEL_MENU;
			}
		
			if(GUI.Button(new Rect(getX(0.01f), getY(0.39f), getX(0.4f), getY(0.6f)), leftText) == true)
			{
				menuState = Context.LEVEL_MENU;
			}
		
			if(GUI.Button(new Rect(getX(0.59f), getY(0.39f), getX(0.4f), getY(0.6f)), rightText) == true)
			{
				menuState = Context.LEVEL_MENU;
			}
			
			if(GUI.Button(new Rect(getX(0.42f), getY(0.89f), getX(0.16f), getY(0.1f)), "Go Back") == true)
			{
				menuState = Context.LEVEL_MENU;
			}
			return;
		}
		
		
		// Each stick mode swaps which stick carries throttle, elevator, rudder and ailerons; every
		// button on this screen leads back to LEVEL_MENU.
		if(ctx.controlMode == 1)
		{
			leftText = "Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Elevator\nSideways - Rudder";
			rightText = "Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
		}
		if(ctx.controlMode == 2)
		{	
			leftText = "Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Throttle\nSideways - Rudder";
			rightText = "Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
		}
		if(ctx.controlMode == 3)
		{	
			leftText = "Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
			rightText = "Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Throttle\nSideways - Rudder";
		}
		if(ctx.controlMode == 4)
		{	
			leftText = "Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
			rightText = "Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Elevator\nSideways - Rudder";
		}
		
	
		if(GUI.Button(new Rect(getX(0.01f), getY(0.39f), getX(0.4f), getY(0.6f)), leftText) == true)
		{
			menuState = Context.LEVEL_MENU;
		}
		
		if(GUI.Button(new Rect(getX(0.59f), getY(0.39f), getX(0.4f), getY(0.6f)), rightText) == true)
		{
			menuState = Context.LEVEL_MENU;
		}
		
		if(GUI.Button(new Rect(getX(0.42f), getY(0.89f), getX(0.16f), getY(0.1f)), "Go Back") == true)
		{
			menuState = Context.LEVEL_MENU;
		}
	}
	
	/// <summary>
	/// The first two skill levels are open to every build; the third needs Context.VER_PAID.
	/// </summary>
	private void OnGUI_Skill()
	{
				
		if(GUI.Button(new Rect(getX(0.35f), getY(0.2f), getX(0.3f), getY(0.1f)), ctx.sName1) == true)
		{
			ctx.curSkill = 1;
			menuState = Context.LEVEL_MENU;
		}
		
		if(GUI.Button(new Rect(getX(0.35f), getY(0.4f), getX(0.3f), getY(0.1f)), ctx.sName2) == true)
		{
			ctx.curSkill = 2;
			menuState = Context.LEVEL_MENU;
		}
		
		if(GUI.Button(new Rect(getX(0.35f), getY(0.6f), getX(0.3f), getY(0.1f)), ctx.sName3) == true)
		{
			// A build that is not paid goes to LEVEL_RESTRICTED and keeps its current skill level.
			if( (ctx.version == Context.VER_PAID))
			{
				ctx.curSkill = 3;
				menuState = Context.LEVEL_MENU;
			}
			else
				menuState = Context.LEVEL_RESTRICTED;
		}
		
	}
	
	/// <summary>
	/// Landscape object 0 is free, while 1 and 2 need the paid build; the toggle below writes the
	/// crash test setting straight into the context.
	/// </summary>
	private void OnGUI_LandObjects()
	{

		if(GUI.Button(new Rect(getX(0.35f), getY(0.2f), getX(0.3f), getY(0.1f)), ctx.oName1) == true)
		{
			ctx.curLandobject = 0;
			menuState = Context.LEVEL_MENU;
		}
		
		if(GUI.Button(new Rect(getX(0.35f), getY(0.4f), getX(0.3f), getY(0.1f)), ctx.oName2) == true)
		{
			if( (ctx.version == Context.VER_PAID))
			{
				ctx.curLandobject = 1;
				menuState = Context.LEVEL_MENU;
			}
			else
				menuState = Context.LEVEL_RESTRICTED;
		}
		
		if(GUI.Button(new Rect(getX(0.35f), getY(0.6f), getX(0.3f), getY(0.1f)), ctx.oName3) == true)
		{
			if( (ctx.version == Context.VER_PAID) )
			{
				ctx.curLandobject = 2;
				menuState = Context.LEVEL_MENU;
			}
			
			else
				menuState = Context.LEVEL_RESTRICTED;
		}
		
		string crashTestText = string.Empty;
		if(ctx.crashTest == true)
		{
			crashTestText = "Blades Crash Test On";
		}
		else
		{
			crashTestText = "Blades CrashTest Off";
		}
		
		ctx.crashTest = GUI.Toggle(new Rect(getX(0.42f), getY(0.9f), getX(0.3f), getY(0.1f)), ctx.crashTest, crashTestText);
		
	}
	
	private void OnGUI_Exit()
	{
		// Sets the same scaling as OnGUI, so this screen draws at the same size when called on its
		// own.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0,0,0), Quaternion.identity, new Vector3(Screen.width/natWidth, Screen.height/natHeight, 1));
 
		ctx = Context.getContext();
		if(GUI.Button(new Rect(getX(0.2f), getY(0.2f), getX(0.6f), getY(0.4f)), ctx.addText) == true)
		{
			// The add button opens ctx.addURL and then ends the app on the next Update.
			Application.OpenURL(ctx.addURL);
			Debug.Log("add url " + ctx.addURL);
			exitFlag = true;
		}
		
		if(GUI.Button(new Rect(getX(0.2f), getY(0.7f), getX(0.2f), getY(0.1f)), "Back") == true)
		{
			// Builds that are not paid open the context's store URL before going back or quitting.
			if(ctx.version != Context.VER_PAID)
				Application.OpenURL(ctx.evneroAndroidURL);
			menuState = Context.LEVEL_HOME;
		}
		
		if(GUI.Button(new Rect(getX(0.6f), getY(0.7f), getX(0.2f), getY(0.1f)), "Quit") == true)
		{
			if(ctx.version != Context.VER_PAID)
				Application.OpenURL(ctx.evneroAndroidURL);
			exitFlag = true;
		}
	}

	// the chosen kind: the current model when it is one, else the first ready model of the kind; and a field that fits it
	private void setModelType(int type)
	{
		// The loop runs only while the context's mType differs from the requested kind. Each
		// installed or ready item of that kind overwrites curModel, so the last such entry in
		// modelItems is kept; with no match, curModel is unchanged.
		for(int i = 0; ctx.mType != type && i < ctx.modelItems.Length; i++)
		{
			if(ctx.modelItems[i].mType == type && (ctx.modelItems[i].state == Context.GS_INSTALLED || ctx.modelItems[i].state == Context.GS_READY))
				ctx.curModel = i;
		}
		// Runs whether or not curModel changed, so the context can pick a landscape that fits.
		ctx.getProperLandscape();
	}

	/// <summary>
	/// Copies the skin's Label style and makes its normal and hover text white, without changing
	/// the shared skin.
	/// </summary>
	private GUIStyle getLabelStyle() {
		GUIStyle current = GUI.skin.GetStyle("Label");
		return new GUIStyle(current) {
			normal = {textColor = new Color(1, 1, 1, 1)},
			hover = {textColor = new Color(1, 1, 1, 1)}
		};
	}

	/// <summary>
	/// Clamps the fraction to 0..1 and scales it by the virtual width: 0.1 gives 60 and 1.5 gives
	/// 600; getY does the same with the height, so 0.65 gives 260.
	/// </summary>
	private float getX(float f)
	{
		if(f < 0)
			f = 0;
		if(f > 1)
			f = 1;
		return natWidth * f;
	}
	private float getY(float f)
	{
		if(f < 0)
			f = 0;
		if(f > 1)
			f = 1;
		return natHeight * f;
	}
}
