/*
 * Shows a scene where the user types the web address of a zipped model, splits it into a folder
 * part and a file name, and passes both to a background Job. When the Job reports that it has
 * finished, the code copies the current model selection from the shared Context into
 * PurchaseMenu's static fields and loads the purchase level. While the scene runs, Start freezes
 * the preview model's physics and mutes its audio. Update keeps the camera aimed just above the
 * model while spinning it, and OnPreCull fits the sky dome around the camera. OnGUI draws either
 * the import panel or the exit panel, chosen by menuState, in design-resolution units from
 * getX/getY.
 */
using UnityEngine;
using System;

public class ImportMenu : MonoBehaviour
{
	private Context ctx = null;
	private Vector3 pos;
	private bool exitFlag = false;
	/// <summary>
	/// Holds a Context level constant that picks a panel: LEVEL_MENU shows the import panel and
	/// LEVEL_EXIT shows the exit panel.
	/// </summary>
	private float menuState = Context.LEVEL_MENU;
	private string inText1 = "http://models.example/Test1/Lazybee.zip";
	private string inText = string.Empty;
	private string url = string.Empty;
	private string zipName = string.Empty;
	/// <summary>
	/// Created in Start. OnGUI_Main polls IsRunning and Finish on every GUI pass.
	/// </summary>
	private Job myJob;
	
	private GameObject light = null;
	private TOD_Sky sky = null;
	
	
	void Awake() {
	
	}
	
	void Start () {
		ctx = Context.getContext();
		
		if(ctx == null) {
			return;
		}
		ctx.instantiateLandscape();
		
		if(ctx.model != null) {
			// Making the body kinematic stops physics from moving the model while it spins as a
			// preview.
			Rigidbody body = ctx.model.GetComponent<Rigidbody>();
			if(body!=null) {
				body.isKinematic = true;
			}
			
			if(ctx.model.gameObject.audio != null) {
				ctx.model.gameObject.audio.mute = true;
			}
		}
		
		Debug.Log ("MainMenu PurchaseMenu.modelTypeStart=" + PurchaseMenu.modelTypeStart + " PurchaseMenu.landTypeStart=" + PurchaseMenu.landTypeStart);	
		
		myJob = new Job();
	}
	
	// Update is called once per frame
	void Update () {
		ctx = Context.getContext();
		if(ctx == null) {
			return;
		}
		if(ctx.modelObject == null) {
			return;
		}
		
		// Escape moves from the import panel to the exit panel. The early return skips the camera
		// aim and the model rotation for this frame.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(menuState == Context.LEVEL_MENU) {
				menuState = Context.LEVEL_EXIT;
			}
			else if(menuState == Context.LEVEL_EXIT) {
				menuState = Context.LEVEL_EXIT;
			}
			else {
				menuState = Context.LEVEL_MENU;
			}
			return;
		}
		
		
		Vector3 target1 = ctx.modelObject.transform.localPosition;
		
		target1.y += 1.0f; //rotate around something elevated
		transform.LookAt(target1);//look at something elevated
		
		// The speed is scaled by deltaTime, so rotSpeed is in degrees per second; for example, 30
		// at 60 fps turns the model 0.5 degrees per frame.
		ctx.modelObject.transform.Rotate (Vector3.up * Time.deltaTime * ctx.rotSpeed);
		
		
		// The Exit button in OnGUI_Exit sets this flag, and the quit happens on the next Update.
		if(exitFlag == true) {
			Application.Quit();
		}
	}
	
	protected void OnPreCull () {
		if (ctx == null) {
			return;
		}
		
		// The first pass only looks up the sky component and the light, then returns; scaling
		// starts on a later cull. While there is no dome, sky stays null and the lookup repeats
		// every frame.
		if (sky == null)
		{
			if(ctx.skyDome) {
				sky = (TOD_Sky)ctx.skyDome.GetComponent ("TOD_Sky");
			}
			
			light = GameObject.Find("DirectionalLight");
			
			return;
		}
		light.active = false;
		// Scales the dome to 95% of the far clip plane and centres it on the camera so it stays
		// inside the drawn range; a far plane of 1000 gives a scale of 950.
		float size = 0.95f*camera.farClipPlane;
		sky.transform.localScale = new Vector3 (size, size, size);
		sky.transform.position = transform.position;
	}
	
	void OnGUI() {
		ctx = Context.getContext();
		// Maps design coordinates to pixels; for example, a design width of 1024 on a 2048-pixel
		// screen gives a horizontal factor of 2.
		GUI.matrix = Matrix4x4.TRS (new Vector3(0, 0, 0), Quaternion.identity, new Vector3 (Screen.width / Context.getDesignWidth (), Screen.height / Context.getDesignHeight (), 1));
		ctx.setGUIStyle();
		setTextStyle();
		setLabelStyle1();
		
		// While the context reports an exit flag of 1, every GUI pass forces the exit panel.
		if(ctx.getExitFlag() == 1.0f) {
			menuState = Context.LEVEL_EXIT;
		}
		
		
		if(menuState == Context.LEVEL_MENU) {
			OnGUI_Main();
		}
		else if(menuState == Context.LEVEL_EXIT) {
			OnGUI_Exit();
		}
	}
	
	void OnGUI_Main() {
		if(GUI.Button(new Rect(getX(0.1f),getY(0.85f),getX(0.2f),getY(0.1f)),"Back")) {
			Application.LoadLevel(Context.LEVEL_MENU);
		}
		GUI.Label(new Rect(getX(0.1f),getY(0.5f),getX(0.8f),getY(0.1f)),"Enter URL to EvneRo model zip file:");
		// The field accepts at most 500 characters.
		inText = GUI.TextField(new Rect(getX(0.1f),getY(0.6f),getX(0.8f),getY(0.05f)), inText, 500);
		GUI.Label(new Rect(getX(0.1f),getY(0.7f),getX(0.8f),getY(0.1f)),"Example: http://models.example/Test1/A10Warthog.zip");
		if(myJob.IsRunning) {
			if(GUI.Button(new Rect(getX(0.7f),getY(0.85f),getX(0.2f),getY(0.1f)),"Cancel")) {
				myJob.Abort();
			}
		}
		else {
			if(GUI.Button(new Rect(getX(0.7f),getY(0.85f),getX(0.2f),getY(0.1f)),"Import") && inText != null) {
				// Splits at the last slash, so "a/b/c.zip" gives url "a/b" and zipName "c.zip".
				// Text with no slash after its first character starts nothing.
				int i = inText.LastIndexOf('/');
				if(i > 0) {
					url = inText.Substring(0,i);
					zipName = inText.Substring(i+1);
					Debug.Log("url=" + url + " zipName=" + zipName);
					myJob.setURL(url);
					myJob.setZipName(zipName);
					myJob.Start();

				}
			}
		}
		
		// Polled on every pass whether or not a job is running. Once it returns true, the current
		// model's index, item list and type are handed to PurchaseMenu before the level change.
		if(myJob.Finish()) {
			PurchaseMenu.gInd = ctx.curModel;
			PurchaseMenu.gItems = ctx.modelItems;
			PurchaseMenu.type = Context.CONTENT_TYPE_MODEL;
			PurchaseMenu.modelTypeStart = ctx.getModelGameItem(ctx.curModel).mType;

			Application.LoadLevel(Context.LEVEL_PURCHASE);
		}
	}
	
	
	/// <summary>
	/// Edits the skin's shared TextField style in place, so every text field drawn afterwards uses
	/// font1 with top-left alignment.
	/// </summary>
	public void setTextStyle() {
		GUIStyle tfStyle;
		tfStyle = GUI.skin.GetStyle("TextField") ;
		tfStyle.font = ctx.font1;


		tfStyle.alignment = TextAnchor.UpperLeft;
	}
	
	public void setLabelStyle1() {
		GUIStyle tfStyle;
		tfStyle = GUI.skin.GetStyle("TextField");
		
		// Only the Label style is changed, because this lookup replaces the TextField style
		// fetched just above.
		tfStyle = GUI.skin.GetStyle("Label") ;
		tfStyle.font = ctx.font1;
		tfStyle.alignment = TextAnchor.MiddleLeft;
		tfStyle.contentOffset = new Vector2(0.0f,0.0f);
		
	}

	/// <summary>
	/// Returns the yellow button style when i matches the context's current control mode and the
	/// white one otherwise; the camera, skill and wind variants below follow the same pattern.
	/// </summary>
	private GUIStyle getCtrlStyle(int i) {
		GUIStyle s = getStyle1 (1);
		if(ctx.controlMode == i) {
			s = getStyle1 (0);
		}
		return s;
	}

	private GUIStyle getCStyle(int i) {
		GUIStyle s = getStyle1 (1);
		if(ctx.camMode == i) {
			s = getStyle1 (0);
		}
		return s;
	}
	
	private GUIStyle getSkillStyle(int i) {
		GUIStyle s = getStyle1 (1);
		if(ctx.curSkill == i) {
			s = getStyle1 (0);
		}
		return s;
	}
	
	/// <summary>
	/// Works on a copy of the Button style so the shared skin is left unchanged. A value of 1 gives
	/// white text, 0 gives yellow, and any other value returns the plain copy.
	/// </summary>
	private GUIStyle getStyle1(float f) {
		GUIStyle style = GUI.skin.GetStyle("Button");
		GUIStyle style1 = new GUIStyle(style);
		if(f == 1) {
			style1.normal.textColor = new Color(1.0f,1.0f,1.0f,1.0f);
			style1.hover.textColor = new Color(1.0f,1.0f,1.0f,1.0f);
		}
		if(f == 0) {
			style1.normal.textColor = new Color(1.0f,1.0f,0,1.0f);
			style1.hover.textColor = new Color(1.0f,1.0f,0,1.0f);
			style1.active.textColor = new Color(1.0f,1.0f,0,1.0f);
		}
		return style1;
	}
	
	private GUIStyle getWStyle(int i) {
		GUIStyle s = getStyle1 (1);
		if(ctx.curWind == i) {
			s = getStyle1 (0);
		}
		return s;
	}
	
	void OnGUI_Exit() {
		GUI.matrix = Matrix4x4.TRS (new Vector3(0, 0, 0), Quaternion.identity, new Vector3 (Screen.width / Context.getDesignWidth (), Screen.height / Context.getDesignHeight (), 1));
		
		ctx = Context.getContext();
		string t0 = "Tap here for our products:\n\nAbsolute RC Line of RC Simulators\n\nWind or rain outside, start flying now!";
		if(GUI.Button(new Rect(getX(0.2f),getY(0.2f),getX(0.6f),getY(0.4f)),t0)) {
			Application.OpenURL("http://products.example");
		}
		
		if(GUI.Button(new Rect(getX(0.2f),getY(0.7f),getX(0.2f),getY(0.1f)),"Back")) {
			// For the APP_BOATS1 model type, Back leaves for the purchase level; for every other
			// type it returns to the import panel.
			if(ctx.modelType == Context.APP_BOATS1) {	
				Application.LoadLevel(Context.LEVEL_PURCHASE);
			}
			else {
				menuState = Context.LEVEL_MENU;
			}
		}
		
		if(GUI.Button(new Rect(getX(0.6f),getY(0.7f),getX(0.2f),getY(0.1f)),"Exit")) {
			exitFlag = true;
		}
		
		
	}
	
	/// <summary>
	/// Returns a copy of the Label style with white text; getLabelStyle1 below does the same with
	/// yellow.
	/// </summary>
	GUIStyle getLabelStyle() {
		GUIStyle style = GUI.skin.GetStyle("Label");
		GUIStyle style1 = new GUIStyle(style);
		style1.normal.textColor = new Color(1,1,1,1);
		style1.hover.textColor = new Color(1,1,1,1);
		return style1;
	}
	
	GUIStyle getLabelStyle1() {
		GUIStyle style = GUI.skin.GetStyle("Label");
		GUIStyle style1 = new GUIStyle(style);
		style1.normal.textColor = new Color(1,1,0,1);
		style1.hover.textColor = new Color(1,1,0,1);
		return style1;
	}
	
	/// <summary>
	/// Clamps the fraction to [0,1] and scales it by the design width; with a width of 800, 0.1
	/// gives 80 and 1.5 gives 800. getY does the same with the design height.
	/// </summary>
	float getX(float f) {
		if(f < 0.0f) {
			f = 0.0f;
		}
		if(f > 1.0f) {
			f = 1.0f;
		}
		return Context.getDesignWidth() * f;
	}
	
	float getY(float f) {
		if(f < 0.0f) {
			f = 0.0f;
		}
		if(f > 1.0f) {
			f = 1.0f;
		}
		return Context.getDesignHeight() * f;
	}

}
