using UnityEngine;
using System;

/*
 * The game's shared state: one Context, created on first use on an object kept across levels.
 * It holds the constants of levels, menu states, model kinds, catalog categories and camera
 * modes, the player's settings and the texts the menus show.
 */
public class Context : MonoBehaviour {

	// levels (scene numbers) and menu states
	public const int LEVEL_HOME = 0;
	public const int LEVEL_MENU = 1;
	public const int LEVEL_PLAY = 2;
	public const int LEVEL_PURCHASE = 3;
	public const int LEVEL_CTLMODE = 10;
	public const int LEVEL_CTLHELP = 11;
	public const int LEVEL_CAMERA = 12;
	public const int LEVEL_SKILL = 13;
	public const int LEVEL_LANDOBJECTS = 14;
	public const int LEVEL_RESTRICTED = 15;
	public const int LEVEL_WEATHER = 16;
	public const int LEVEL_WEATHER1 = 17;
	public const int LEVEL_EXIT = 18;

	// model kinds
	public const int M_HELI = 1;
	public const int M_PLANE = 2;
	public const int M_BOAT = 3;
	public const int M_CAR = 4;

	// catalog categories
	public const int APP_SAILING_TYPE_LAND = 1;
	public const int APP_SAILING_TYPE_AIR = 2;
	public const int APP_SAILING_TYPE_WATER = 3;
	public const int APP_SAILING_TYPE_RALL = 4;

	// content types
	public const int CONTENT_TYPE_MODEL = 0;
	public const int CONTENT_TYPE_LAND = 1;
	public const int CONTENT_TYPE_EXT_MODEL = 2;

	// item states
	public const float GS_INSTALLED = 0;
	public const float GS_READY = 1;
	public const float GS_NOT_READY = 2;
	public const float GS_DOWNLOADING = 3;
	public const float GS_FAILED = 4;
	public const float GS_WAITING = 5;
	public const float GS_COMING_SOON = 6;
	public const float GS_CANCELED = 8;

	// image and order states
	public const float IMG_NEW = 0;
	public const float IMG_REQUESTED = 2;
	public const float OS_NONE = 0;
	public const float OS_ORDERING = 1;

	// camera modes
	public const float CM_NORMAL = 1;
	public const float CM_TOP = 2;
	public const float CM_FRONT = 3;
	public const float CM_OBJECT1 = 4;
	public const float CM_OBJECT2 = 5;
	public const float CM_OBJECT3 = 6;
	public const float CM_OBJECT4 = 7;
	public const float CM_PLAYER = 8;

	// game modes, field kinds, versions and app variants
	public const float G_DEFAULT = 0;
	public const float G_BALPOP1 = 1;
	public const float G_BALPOP2 = 2;
	public const float L_DEFAULT = 0;
	public const float L_CUSTOM = 1;
	public const float VER_PAID = 1;
	public const float APP_BOATS1 = 1;

	public static bool debugFlag = false;

	private static Context ctx = null;

	// settings
	public int mType = M_HELI;
	public float curSkill = 2;
	public float controlMode = 2;
	public float controlModeBoat = 5;
	public float curLandobject = 0;
	public bool crashTest = false;
	public float version = 0;

	// texts
	public string sName1 = "Low";
	public string sName2 = "Medium";
	public string sName3 = "High";
	public string oName1 = "No Objects";
	public string oName2 = "Some Objects";
	public string oName3 = "Many Objects";
	public string addText = "Tap here for our products:\n\nMore RC Simulators\n\nFly, sail and drive all year!";
	public string addURL = "http://rcsims.example/windows";
	public string evneroAndroidURL = "http://rcsims.example/android";

	public static Context getContext() {
		if(ctx == null) {
			GameObject go = new GameObject("Context");
			DontDestroyOnLoad(go);
			ctx = go.AddComponent<Context>();
		}
		return ctx;
	}
}
