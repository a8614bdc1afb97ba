using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Net;

/*
 * The game's shared state: one Context, created on first use on an object kept across levels.
 * It holds the constants of levels, menu states, model kinds, catalog categories and camera
 * modes, the player's settings, the catalog of models and fields, the wind, the run-time limit
 * of the free version, and builds the current model and field into the scene.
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
	public int curModel = 0;
	public int curLandscape = 0;
	public int curSkill = 2;
	public float controlMode = 2;
	public float controlModeBoat = 5;
	public float camMode = CM_NORMAL;
	public int curWind = 0;
	public int selWind = 0;
	public float curLandobject = 0;
	public bool crashTest = false;
	public bool fire = false;
	public bool showWindsock = true;
	public bool showCloseCam = true;
	public float throttleHold = 0;
	public float idleUp = 0;
	public float demoMode = 0;
	public float version = 0;
	public float modelType = 0;

	// the play
	public Controller ctl;
	public float crashFlag = 0;
	public GameObject model;
	public GameObject modelObject;
	public GameObject mobj;
	public GameItem curItem;
	public GameObject landscape;
	public GameObject skyDome;
	public float groundLevel = 0;
	public float lakeLevel = 0;
	public float lakeLevelStart = 0;
	public Vector3 sectorStartPos;
	public float lightIntensity = 0.5f;
	public float rotSpeed = 20;
	public Font font1;
	private GameContext gx;
	private GameObject gameCamera;

	// frame rate
	public float fps = 0;
	public float fps1 = 0;
	public float timeleft = 0;
	private float updateInterval = 0.5f;
	private float accum = 0;
	private int frames = 0;

	// wind
	public Wind wind;
	public float windDir = 0;
	public float windCoef = 1;
	public Vector3 windVect;

	// content
	public string modelList = "models";
	public string landscapeList = "landscapes";
	public GameItem[] modelItems = new GameItem[0];
	public GameItem[] landItems = new GameItem[0];
	public Hashtable resourceTable = new Hashtable();
	public ArrayList bundleList = new ArrayList();
	public string webAddress;
	public string appID = "rcsim";
	public bool deleteCache = false;
	public bool forceLoadParams = false;
	public int dStarted = 0;
	public bool internetConnect = false;
	public bool internetConnectOld = false;
	public bool purchaseEnabled = true;
	public int totalPurchased = 0;
	private string serverLists;
	private string objectName = "object.unity3d";
	private float exitFlag = 0;
	private GameItem order;
	private float orderTime;
	private string[] packOfferID = { "pack.helis", "pack.planes" };
	private string[] packOfferTitle = { "All Helis", "All Planes" };

	// the run-time limit of the free version
	public float payOption1 = 1;
	public float iRenewalRunTime = 600;
	public float iWaitRenewalTime = 300;
	public string oneHourTime = "runtime.onehour";
	public string unlimitedTime = "runtime.unlimited";
	private string fullVersion = "version.full";
	private float runTime;
	private float waitTime = -999;

	// texts
	public string[] wName = { "No Wind", "Light Breeze", "Summer Day", "Gusty Day", "Steady Wind", "Strong Wind", "Storm",
		"Thermals", "Evening Calm", "Sea Breeze", "Mountain Wind", "Turbulent", "Tree Line", "River Valley", "Hurricane" };
	public string camMode1 = "Pilot View";
	public string camMode2 = "Top View";
	public string camMode3 = "Front View";
	public string camMode4 = "Chase View";
	public string camMode5 = "Far Chase";
	public string camMode6 = "Near Chase";
	public string camMode7 = "Onboard View";
	public string camMode8 = "Follow View";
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
			ctx.init();
		}
		return ctx;
	}

	private void init() {
		gx = new GameContext();
		wind = new Wind(this);
		// the content server: a setting, by default the folder of the stand-in on this machine
		webAddress = Environment.GetEnvironmentVariable("RCSIM_CONTENT_URL");
		if(webAddress == null) webAddress = "file://" + Application.dataPath + "/../stubs/ContentServer";
		font1 = (Font)Resources.Load("font1", typeof(Font));
		foreach(string id in Billing.Owned()) {
			if(id == unlimitedTime) payOption1 = 0;
			if(id == fullVersion) version = VER_PAID;
		}
		runTime = float.Parse(PlayerPrefs.GetString("runTime", iRenewalRunTime.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
		new UpdateProducts().update(this);
		loadContent();
		selWind = curWind;
		loadWind(curWind);
	}

	void Update() {
		if(Time.deltaTime > 0) {
			timeleft -= Time.deltaTime;
			accum += Time.timeScale / Time.deltaTime;
			frames++;
			if(timeleft <= 0) {
				fps = accum / frames;
				fps1 = fps;
				timeleft = updateInterval;
				accum = 0;
				frames = 0;
			}
		}

		wind.windDir = windDir;
		wind.windCoef = windCoef;
		wind.calcWind(Time.deltaTime);
		if(mobj != null) {
			windVect = wind.getWindVect(mobj.transform.position);
		}

		if(order != null && Time.time > orderTime + 1) {
			finishOrder();
		}
		runDownloads();

		if(waitTime != -999 && waitTime > 0) {
			waitTime -= Time.deltaTime;
			if(waitTime < 0) waitTime = 0;
		}

		// a model built by ModelControl spends its run time here, as the prefab scripts spend
		// theirs, and idles while its batteries charge
		if(modelObject != null && modelObject.GetComponent<ModelControl>() != null) {
			updateModelUse(Time.deltaTime, modelObject.rigidbody);
			if(waitTime > 0 && ctl != null) ctl.LockThrottle(-1f, 1f);
		}
	}

	public GameContext getGX() {
		return gx;
	}

	public int mType {
		get { GameItem g = getModelGameItem(curModel); return g == null ? M_HELI : g.mType; }
	}

	public int lType {
		get { GameItem g = getLandGameItem(curLandscape); return g == null ? (int)L_DEFAULT : g.lType; }
	}

	public float gType {
		get { GameItem g = getLandGameItem(curLandscape); return g == null ? G_DEFAULT : getParam(g, "gameType", G_DEFAULT); }
	}

	// the myWaterId of the water the model is over (set in getGX() by ModelContext); 0 without one
	public int getActiveWaterId() {
		GameObject go = getGX().getWatObject();
		for(Transform t = go == null ? null : go.transform; t != null; t = t.parent) {
			EnableWaterScript ews = t.GetComponent<EnableWaterScript>();
			if(ews != null) return ews.myWaterId;
		}
		return 0;
	}

	public void setGameCamera(GameObject go) {
		gameCamera = go;
	}

	public GameObject getGameCamera() {
		return gameCamera;
	}

	public static float getDesignWidth() {
		return 600;
	}

	public static float getDesignHeight() {
		return 400;
	}

	// the game's font and sizes on the GUI skin
	public void setGUIStyle() {
		foreach(string s in new string[] { "Button", "Label", "Toggle", "TextField" }) {
			GUIStyle st = GUI.skin.GetStyle(s);
			st.font = font1;
			st.fontSize = 14;
			st.normal.textColor = Color.white;
		}
	}

	// ------------------------------------------------------------------ downloads

	// store items' images, and the objects of owned ones, two downloads at a time
	private void runDownloads() {
		foreach(GameItem[] items in new GameItem[][] { modelItems, landItems }) {
			for(int i = 0; i < items.Length; i++) {
				GameItem gi = items[i];
				if(gi.localContent == 1) continue;
				if(gi.state == 7) {
					gi.loadGameObject();
				}
				if(dStarted >= 2) continue;
				if(gi.showState == IMG_NEW) {
					gi.showState = IMG_REQUESTED;
					StartCoroutine(gi.webDownload(webAddress, appID, "image.png", 1));
				}
				else if(gi.state == GS_WAITING) {
					gi.state = GS_DOWNLOADING;
					StartCoroutine(gi.webDownload(webAddress, appID, objectName, 2));
				}
			}
		}
	}

	// ------------------------------------------------------------------ wind

	// wind preset i (0 = none) is loaded into the wind on its next calculation
	public void loadWind(int i) {
		wind.windScriptName = null;
		if(i > 0 && i < wName.Length) {
			wind.windScriptName = wName[i].Replace(" ", "");
		}
		wind.loadFlag = 1;
	}

	// ------------------------------------------------------------------ content

	public GameItem getModelGameItem(int i) {
		if(modelItems == null || i < 0 || i >= modelItems.Length) return null;
		return modelItems[i];
	}

	public GameItem getLandGameItem(int i) {
		if(landItems == null || i < 0 || i >= landItems.Length) return null;
		return landItems[i];
	}

	// the built-in models and fields of the Resources product lists, the store items of the
	// content server's lists, then the downloaded models
	public void loadContent() {
		GameItem model = getModelGameItem(curModel), land = getLandGameItem(curLandscape);
		resourceTable = new Hashtable();
		totalPurchased = 0;
		modelItems = readProducts(modelList, CONTENT_TYPE_MODEL);
		landItems = readProducts(landscapeList, CONTENT_TYPE_LAND);
		serverLists = getServerLists();
		internetConnect = serverLists != null;
		if(internetConnect) {
			modelItems = readStore(modelItems, modelList, CONTENT_TYPE_MODEL);
			landItems = readStore(landItems, landscapeList, CONTENT_TYPE_LAND);
		}
		loadDownloadedModels();
		// the chosen model and field stay on their products
		curModel = indexOf(modelItems, model);
		curLandscape = indexOf(landItems, land);
		PlayerPrefs.SetString("loadContent", DateTime.Now.ToString());
	}

	// the position of the item's product in the list; 0 when it is gone
	private static int indexOf(GameItem[] items, GameItem gi) {
		for(int i = 0; gi != null && i < items.Length; i++) {
			if(items[i].productIdentifier == gi.productIdentifier) return i;
		}
		return 0;
	}

	// lines "productId location" of the content server's list: items in the store until owned
	private GameItem[] readStore(GameItem[] local, string list, int type) {
		ArrayList items = new ArrayList(local);
		string[] owned = Billing.Owned();
		string text = fetch(webAddress + "/" + list + ".txt");
		string[] lines = text == null ? null : text.Split('\n');
		for(int i = 0; lines != null && i < lines.Length; i++) {
			string[] parts = lines[i].Trim().Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
			if(parts.Length < 2 || lines[i].Trim().IndexOf("//") == 0 || GameItem.getItemById((GameItem[])items.ToArray(typeof(GameItem)), parts[0]) != null) continue;
			GameItem gi = new GameItem();
			gi.productIdentifier = parts[0];
			gi.productLocation = parts[1];
			gi.type = type;
			gi.loadMethod = 2;
			gi.state = GS_NOT_READY;
			if(Array.IndexOf(owned, gi.productIdentifier) >= 0) setOwned(gi);
			gi.showState = IMG_NEW;
			gi.paramLines = getFile(webAddress, appID, gi.productIdentifier, gi.productLocation, "params.txt");
			setItemParams(gi);
			items.Add(gi);
		}
		return (GameItem[])items.ToArray(typeof(GameItem));
	}

	// lines "productId resourcePath": the item's params and image lie in the resource folder
	private GameItem[] readProducts(string list, int type) {
		ArrayList items = new ArrayList();
		Hashtable ids = new Hashtable();
		string[] lines = readResourceText("ProductID/" + list);
		for(int i = 0; lines != null && i < lines.Length; i++) {
			string line = lines[i].Trim();
			if(line.Length == 0) break;
			if(line.IndexOf("//") == 0) continue;
			string[] parts = line.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
			if(parts.Length < 2 || ids[parts[0]] != null) continue;
			ids[parts[0]] = parts[1];
			GameItem gi = new GameItem();
			gi.productIdentifier = parts[0];
			gi.path = parts[1];
			gi.type = type;
			gi.localContent = 1;
			gi.loadMethod = 0;
			gi.state = GS_INSTALLED;
			resourceTable[gi.productIdentifier] = gi.path + "/";
			gi.paramLines = readResourceText(gi.path + "/params");
			setItemParams(gi);
			gi.texture = (Texture)Resources.Load(gi.path + "/image", typeof(Texture2D));
			gi.showState = 1;
			items.Add(gi);
		}
		return (GameItem[])items.ToArray(typeof(GameItem));
	}

	// params, flags, title and description of an item from its param lines
	private void setItemParams(GameItem gi) {
		float method = gi.loadMethod;
		gi.loadParams();
		gi.loadMethod = method;
		gi.title = getParamText(gi, "title", gi.productIdentifier);
		gi.description = getParamText(gi, "description", string.Empty);
		float level = gi.getParamNum("level");
		if(level != GameItem.P_ERR) gi.level = (int)level;
	}

	// all the words of a param, as text
	private static string getParamText(GameItem gi, string key, string notFound) {
		string[] sl = (string[])gi.paramsHT[key];
		return sl == null ? notFound : string.Join(" ", sl);
	}

	// every folder of the persistent data folder holding productId.txt and params.txt is an
	// installed model built from its files
	public void loadDownloadedModels() {
		ArrayList items = new ArrayList();
		for(int i = 0; modelItems != null && i < modelItems.Length; i++) {
			if(modelItems[i].type != CONTENT_TYPE_EXT_MODEL) items.Add(modelItems[i]);
		}
		string[] dirs = Directory.GetDirectories(Application.persistentDataPath);
		Array.Sort(dirs);
		foreach(string dir in dirs) {
			string[] id = readFileLines(dir + "/productId.txt");
			string[] lines = readFileLines(dir + "/params.txt");
			if(id == null || id.Length == 0 || lines == null) continue;
			GameItem gi = new GameItem();
			gi.productIdentifier = id[0].Trim();
			gi.modelDirName = Path.GetFileName(dir);
			gi.appDataPath = Application.persistentDataPath + "/";
			gi.type = CONTENT_TYPE_EXT_MODEL;
			gi.localContent = 1;
			gi.loadMethod = 1;
			gi.state = GS_INSTALLED;
			gi.showState = 1;
			gi.paramLines = lines;
			setItemParams(gi);
			gi.texture = (Texture)Resources.Load("ExtModelImage", typeof(Texture2D));
			items.Add(gi);
		}
		modelItems = (GameItem[])items.ToArray(typeof(GameItem));
	}

	// the next item (wrapping) shown in the catalog that fits the category: models by kind,
	// fields by their flags as MainMenu sorts them; cur when none fits
	public static int getNext(GameItem[] items, int cur, int type, int category) {
		return step(items, cur, type, category, 1);
	}

	public static int getPrev(GameItem[] items, int cur, int type, int category) {
		return step(items, cur, type, category, -1);
	}

	private static int step(GameItem[] items, int cur, int type, int category, int dir) {
		int n = items == null ? 0 : items.Length;
		for(int k = 1; k <= n; k++) {
			int i = ((cur + dir * k) % n + n) % n;
			if(items[i].showState != 1) continue;
			if(type == CONTENT_TYPE_MODEL ? items[i].mType == category : getLandCategory(items[i]) == category) return i;
		}
		return cur;
	}

	private static int getLandCategory(GameItem land) {
		int c = 0;
		if(land.landBoatFlag == 0) c = APP_SAILING_TYPE_LAND;
		if(land.landHeliFlag == 1 && land.landPlaneFlag == 0 && land.landBoatFlag == 0 && land.landCarFlag == 0) c = APP_SAILING_TYPE_AIR;
		if(land.landBoatFlag == 1) c = APP_SAILING_TYPE_WATER;
		if(land.landCarFlag == 1) c = APP_SAILING_TYPE_RALL;
		return c;
	}

	// whether the model may go on the field
	private static bool fits(GameItem model, GameItem land) {
		if(model == null || land == null) return false;
		if(model.mType == M_HELI) return land.landHeliFlag == 1;
		if(model.mType == M_PLANE) return land.landPlaneFlag == 1;
		if(model.mType == M_BOAT) return land.landBoatFlag == 1;
		return land.landCarFlag == 1;
	}

	private static bool usable(GameItem gi) {
		return gi.state == GS_INSTALLED || gi.state == GS_READY;
	}

	// after a field is chosen: a model that fits it when the current one does not
	public void getProperModel() {
		GameItem land = getLandGameItem(curLandscape);
		if(land == null || fits(getModelGameItem(curModel), land)) return;
		for(int i = 0; i < modelItems.Length; i++) {
			if(usable(modelItems[i]) && fits(modelItems[i], land)) {
				curModel = i;
				return;
			}
		}
	}

	// after a model is chosen: a field that fits it when the current one does not
	public void getProperLandscape() {
		GameItem model = getModelGameItem(curModel);
		if(model == null || fits(model, getLandGameItem(curLandscape))) return;
		for(int i = 0; i < landItems.Length; i++) {
			if(usable(landItems[i]) && fits(model, landItems[i])) {
				curLandscape = i;
				return;
			}
		}
	}

	// whether the content server answers
	public void checkInternet() {
		internetConnect = getServerLists() != null;
	}

	// reloads the content when the server's lists changed since they were last read
	public bool reloadContent() {
		string lists = getServerLists();
		if(lists == null || lists == serverLists) return false;
		loadContent();
		return true;
	}

	private string getServerLists() {
		string models = fetch(webAddress + "/" + modelList + ".txt");
		string lands = fetch(webAddress + "/" + landscapeList + ".txt");
		return models == null || lands == null ? null : models + lands;
	}

	private static string fetch(string url) {
		try {
			using(WebClient wc = new WebClient()) {
				return wc.DownloadString(url);
			}
		} catch(Exception) {
			return null;
		}
	}

	// the crashed version of model i
	public GameObject getModelC(int i) {
		GameItem gi = getModelGameItem(i);
		if(gi == null) return null;
		if(gi.loadMethod == 0) return (GameObject)Resources.Load(gi.path + "Crashed");
		if(gi.loadMethod == 2) return gi.gobj1;
		return null;
	}

	// ------------------------------------------------------------------ files

	public string[] readResourceText(string path) {
		return new ModelParams().readResourceText(path);
	}

	public string[] readFileLines(string path) {
		if(!File.Exists(path)) return null;
		return File.ReadAllLines(path);
	}

	public void writeFileLines(string path, string[] lines) {
		File.WriteAllLines(path, lines);
	}

	// a content-server file's lines, kept in the cache as GameItem.webDownload keeps its files
	public string[] getFile(string web, string appID, string id, string location, string name) {
		string fileName = Application.persistentDataPath + "/" + appID + "." + id + "." + name;
		try {
			if(!File.Exists(fileName)) {
				using(WebClient wc = new WebClient()) {
					File.WriteAllBytes(fileName, wc.DownloadData(web + "/" + location + "/" + name));
				}
			}
			return File.ReadAllLines(fileName);
		} catch(Exception e) {
			if(debugFlag) Debug.Log("getFile: " + e.Message);
			return null;
		}
	}

	// ------------------------------------------------------------------ the scene

	// the current model, named ModelObject, at the field's start position
	public void instantiateModel() {
		Time.timeScale = 1;
		crashFlag = 0;
		curItem = getModelGameItem(curModel);
		if(curItem == null) return;
		GameItem land = getLandGameItem(curLandscape);
		Vector3 start = land == null ? Vector3.zero : land.getParamVect("startPos", land.curInd);
		if(start == GameItem.vErr) start = Vector3.zero;

		GameObject go = null;
		if(curItem.loadMethod == 0) {
			go = (GameObject)Instantiate(Resources.Load(curItem.path));
		}
		else if(curItem.loadMethod == 1) {
			string dir = Application.persistentDataPath + "/";
			ModelControl mc = ModelControl.createModelFromFiles(dir, curItem.modelDirName);
			if(mc == null) {
				Debug.LogError("instantiateModel: the model in " + dir + curItem.modelDirName + " could not be built");
				return;
			}
			ModelControl.organizeModel(mc);
			ModelControl.organizeSound(1, mc, dir, curItem.modelDirName);
			go = mc.model;
		}
		else {
			go = (GameObject)Instantiate(curItem.gobj);
			if(go.GetComponent<ModelControl>() != null) {
				ModelControl.createModelFromInstance(go, curItem.paramLines);
			}
		}
		go.name = "ModelObject";
		go.transform.position = start;
		model = go;
		modelObject = go;
		mobj = go.transform.childCount > 0 ? go.transform.GetChild(0).gameObject : go;
	}

	// the current field with its sky, levels, light and game mode
	public void instantiateLandscape() {
		GameItem gi = getLandGameItem(curLandscape);
		if(gi == null) return;
		if(landscape != null) Destroy(landscape);
		landscape = (GameObject)Instantiate(Resources.Load(gi.path));
		landscape.name = "Landscape";
		if(skyDome == null) {
			skyDome = (GameObject)Instantiate(Resources.Load("SkyDome"));
			skyDome.AddComponent<TOD_Sky>();
		}
		groundLevel = getParam(gi, "groundLevel", 0);
		lakeLevelStart = getParam(gi, "lakeLevel", -1000);
		lightIntensity = getParam(gi, "lightIntensity", 0.5f);
		sectorStartPos = gi.getParamVect("startPos", gi.curInd);
		if(sectorStartPos == GameItem.vErr) sectorStartPos = Vector3.zero;
		getGX().setGameMode(getParam(gi, "gameMode", 0));
		getGX().wc = null;
		if(getGX().getGameMode() == 1) {
			gi.curSector = new SectorObject();
			gi.levelCompleted = false;
			getGX().wc = landscape.AddComponent<WorldControl>();
			getGX().wc.curLevel = gi;
		}
	}

	private static float getParam(GameItem gi, string key, float notFound) {
		float f = gi.getParamNum(key);
		return f == GameItem.P_ERR ? notFound : f;
	}

	// ------------------------------------------------------------------ purchases

	public void setExitFlag(float f) {
		exitFlag = f;
	}

	public float getExitFlag() {
		return exitFlag;
	}

	// true once anything is owned
	public bool getUse() {
		return totalPurchased > 0;
	}

	public void resetOrderFlag(GameItem[] items) {
		for(int i = 0; items != null && i < items.Length; i++) {
			items[i].orderState = OS_NONE;
		}
	}

	// orders the item from the billing service, which answers a moment later
	public void purchaseItem(GameItem gi) {
		if(order != null) finishOrder();
		gi.orderState = OS_ORDERING;
		order = gi;
		orderTime = Time.time;
	}

	private void finishOrder() {
		GameItem gi = order;
		order = null;
		gi.orderState = OS_NONE;
		if(Billing.Purchase(gi.productIdentifier)) {
			setOwned(gi);
		}
	}

	// an owned store item waits for its download
	private void setOwned(GameItem gi) {
		if(gi.state != GS_NOT_READY) return;
		gi.state = GS_WAITING;
		totalPurchased++;
	}

	public string[] getPackOfferID() {
		return packOfferID;
	}

	public string[] getPackOfferTitle() {
		return packOfferTitle;
	}

	// a pack is offered while it is not owned
	public bool[] getPackOffer() {
		bool[] offer = new bool[packOfferID.Length];
		string[] owned = Billing.Owned();
		for(int i = 0; i < offer.Length; i++) {
			offer[i] = Array.IndexOf(owned, packOfferID[i]) < 0;
		}
		return offer;
	}

	// asks the billing service for a special item: an hour of run time or no limit
	public void purchaseSpecialItem(string id) {
		if(!Billing.Purchase(id)) return;
		if(id == oneHourTime) {
			setRunTime(runTime + 3600);
			waitTime = -999;
		}
		if(id == unlimitedTime) payOption1 = 0;
		for(int i = 0; i < packOfferID.Length; i++) {
			if(id != packOfferID[i]) continue;
			// a pack owns the store models of its kind
			for(int j = 0; j < modelItems.Length; j++) {
				if(modelItems[j].mType == i + 1) setOwned(modelItems[j]);
			}
		}
	}

	// ------------------------------------------------------------------ the run-time limit

	// the free version spends run time while the model moves
	public void updateModelUse(float dt, Rigidbody body) {
		if(payOption1 != 1 || body == null || body.isKinematic || body.velocity.magnitude < 0.1f || runTime <= 0) return;
		float before = runTime;
		runTime -= dt;
		if(runTime < 0) runTime = 0;
		if(Math.Ceiling(before) != Math.Ceiling(runTime)) PlayerPrefs.SetString("runTime", runTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	public TimeSpan getRunTimeTS() {
		return TimeSpan.FromSeconds(Math.Ceiling(runTime));
	}

	public void setRunTime(float s) {
		runTime = s;
		PlayerPrefs.SetString("runTime", runTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	// seconds left to charge; -999 when not charging
	public float getWaitTime() {
		return waitTime;
	}

	public void setWaitTime(float s) {
		waitTime = s;
	}

	public TimeSpan getWaitTimeTS() {
		return TimeSpan.FromSeconds(Math.Ceiling(Math.Max(waitTime, 0)));
	}
}
