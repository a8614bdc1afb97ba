/*
 * Runs a Unity store screen for browsing game items of one kind, models or landscapes. It previews
 * the current item's texture on a spinning cube and offers select, buy, retry and cancel actions.
 * The public static fields type, gItems and gInd choose the list and the starting item. Start may
 * refresh them from the Context through reloadContent before it copies gInd into curInd. Update
 * turns the preview and skips items without a texture, while OnGUI draws the page, maps item state
 * to status text and buttons, and passes choices and purchases to the Context.
 */
using UnityEngine;
using System;

public class PurchaseMenu : MonoBehaviour
{
	/// <summary>
	/// Content kind for this screen, compared with Context.CONTENT_TYPE_MODEL and
	/// CONTENT_TYPE_LAND. It chooses the list in reloadContent, the starting category in Start and
	/// the category buttons in OnGUI.
	/// </summary>
	public static int type ;
	/// <summary>
	/// Items browsed here. OnGUI draws nothing while this is null, and every use indexes it with
	/// curInd, so curInd must stay below its length.
	/// </summary>
	public static GameItem[] gItems ;
	public static int gInd ;
	/// <summary>
	/// Index of the item on show. Start copies gInd into it, and the Previous, Next and category
	/// buttons move it through Context.getPrev and Context.getNext.
	/// </summary>
	public static int curInd ;
	/// <summary>
	/// Stays 0 until Restore Purchases is pressed, then becomes 1, after which OnGUI draws a greyed
	/// Restore Requested button in its place.
	/// </summary>
	public int purchaseRestored ;
	private Context ctx ;
	/// <summary>
	/// Cube spin in degrees per second. When OnGUI runs to its end it resets this every frame from
	/// the item state, so the 25 here only holds until then.
	/// </summary>
	private float rotSpeed = 25.0f ;
	/// <summary>
	/// Preview object found by the name "Cube". When it is absent, Update skips both the texture
	/// and the search for a showable item.
	/// </summary>
	private GameObject go ;
	private Quaternion rot ;
	private Vector3 pos ;
	private int imgInd ;
	
	// vehicle category shown first in the list
	public static int modelType = Context.APP_SAILING_TYPE_AIR;
	
	// which part of the app we enter first
	public static int modelTypeStart = Context.APP_SAILING_TYPE_LAND;
	/// <summary>
	/// In Start, modelTypeStart becomes modelType for model menus and landTypeStart becomes
	/// modelType for landscape menus. Any other type keeps modelType as it was, and because it is
	/// static that value carries over between scene loads.
	/// </summary>
	public static int landTypeStart = Context.APP_SAILING_TYPE_LAND;
	
	// Use this for initialization
	void Start ()
	{

		// Without a Context nothing below runs, so curInd and the preview are left unset for this
		// scene.
		ctx = Context.getContext() ;
		if (ctx == null)
		{
			return;
		}
		if (ctx.internetConnect == false)
		{
			ctx.checkInternet();
		}

		// Content reloads only when the connection changes from offline to online. Recording the
		// new state first keeps later starts from reloading again while the connection holds.
		if (ctx.internetConnectOld == false && ctx.internetConnect == true)
		{
			ctx.internetConnectOld = ctx.internetConnect;
			reloadContent() ;
		}
		
		// 24 * 60 * 60 = 86400 seconds.
		int seconds = 24 * 60 * 60 ; //number of seconds in a day
		int hitSeconds = 0 ; //number of seconds since we last loaded content
		// Check when the content was last loaded
		String clString = PlayerPrefs.GetString("loadContent");
		if (clString == null)
		{
			clString = "";
		}
		// An empty value, meaning no saved time, skips the age check; PlayerPrefs.GetString
		// returns an empty string for a missing key.
		if (clString.Length > 0)
		{
			// See how much time elapsed since we last time uploaded the content
			DateTime now = DateTime.Now;
			// The stored text comes from DateTime.Now.ToString() below, so parsing and writing use
			// the same culture format. Example: a time saved 25 hours ago gives hitSeconds 90000,
			// which is above 86400, so the time is refreshed and a reload is offered.
			DateTime last = DateTime.Parse(clString);
			hitSeconds = (int) now.Subtract(last).TotalSeconds;
			if (hitSeconds > seconds)
			{
				// The time is stored before ctx.reloadContent is asked, so the next day count
				// starts now even when that call returns false.
				PlayerPrefs.SetString("loadContent", DateTime.Now.ToString()); 
				if (ctx.reloadContent() == true)
				{
					reloadContent() ;
				}
			}
		}
		
		purchaseRestored = 0 ;
		ctx.resetOrderFlag(gItems);

		rot = Quaternion.identity ;
		pos = new Vector3(0,0,0) ;

		go = GameObject.Find("Cube") ;
		// Must follow the reloads above, since reloadContent can change gInd.
		curInd = gInd ;
		ctx.lakeLevel = ctx.sectorStartPos.y ;
		ctx.instantiateLandscape() ;

		if (type == Context.CONTENT_TYPE_MODEL)
		{
			modelType = modelTypeStart ;
			Debug.Log("PurchaseMenu **** modelTypeStart="+modelTypeStart) ;
		}
		else if (type == Context.CONTENT_TYPE_LAND)
		{
			modelType = landTypeStart ;
			Debug.Log("PurchaseMenu **** landTypeStart="+landTypeStart) ;
		}
	}
	
	/***********************************
	 * Reload the latest content if one position is switched ON
	 * 		update content so we can show
	 ***********************************/	
	private void reloadContent()		
	{
		if (Context.debugFlag)
		{
			Debug.Log("******** Internet Access Detected, load all content! ************" ) ;
		}
		// Loads everything through the Context, then points gItems and gInd at the matching
		// Context list. The model list is the default, so a type that is neither MODEL nor LAND
		// shows models.
		ctx.loadContent() ;
		gInd = ctx.curModel;
		// update local array to the array from context
		gItems = ctx.modelItems ;
		if (type == Context.CONTENT_TYPE_MODEL)
		{
			gInd = ctx.curModel ;
			gItems = ctx.modelItems ;
		}
		if (type == Context.CONTENT_TYPE_LAND)
		{
			gInd = ctx.curLandscape ;
			gItems = ctx.landItems ;
		}
		if (Context.debugFlag)
		{
			Debug.Log("******** End load all content! ************" ) ;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// The Context is fetched again each frame, and a missing one stops all work.
		ctx = Context.getContext();
		if (ctx == null)
		{
			return;
		}
		// Escape returns to the menu level; for APP_BOATS1 the exit flag is first set to 1.
		if(Input.GetKeyDown(KeyCode.Escape)) 
		{
			if (ctx.modelType == Context.APP_BOATS1)
			{
				ctx.setExitFlag(1);
			}
			Application.LoadLevel (Context.LEVEL_MENU) ;
		}


		// Turns this object to face the fixed point (4, 0.15, 0) each frame.
		pos = new Vector3(4,0.15f,0) ;
		transform.LookAt(pos) ;
		
		if (go != null)
		{
			// An item with a texture is shown on the cube and spun by rotSpeed scaled by frame
			// time, so the turn rate does not depend on frame rate.
			if (gItems[curInd].texture != null)
			{
				Renderer renderer1 = go.GetComponent<Renderer>();
				renderer1.material.mainTexture = gItems[curInd].texture ;
  				go.transform.Rotate(Vector3.up * Time.deltaTime*rotSpeed);
  			}
			else
			{
				// should not even be in the list, set it to next available
				int j=0 ;
				curInd++;
				if (curInd >= gItems.Length)
					curInd = 0;
				while (gItems[curInd].showState != 1)
				{
							
					curInd++;
					if (curInd >= gItems.Length)
						curInd = 0;
					if (gItems[curInd].showState == 1)
						break ;
					j++ ;
					if (j > gItems.Length)
					{
						// no more items to offer, return the first one
						curInd = 0 ;
						break ;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Copies the skin's Label style so that callers' colour and alignment changes never touch the
	/// shared skin; text starts white.
	/// </summary>
	private GUIStyle getLabelStyle()
	{
		GUIStyle newstyle = GUI.skin.GetStyle("Label");
		GUIStyle newstyle1 ;
			
		newstyle1 = new GUIStyle(newstyle);
    				
		newstyle1.normal.textColor = new Color(1, 1, 1, 1) ;
		newstyle1.hover.textColor = new Color(1, 1, 1, 1) ;
   		return newstyle1 ;
	}
	
	/* f=1 - active style f=0 - inactive style */
	private GUIStyle getStyle(float f)
	{
  		// Works on a copy of the skin's Button style. f is compared exactly: 1 gives white text, 0
  		// gives grey text for buttons meant to look inactive, and any other value returns the
  		// plain copy.
  		GUIStyle newstyle0 = GUI.skin.GetStyle("Button");
  		GUIStyle newstyle ;
  		newstyle = new GUIStyle(newstyle0) ;
  		if (f == 1)
  		{
  			newstyle.normal.textColor = new Color(1, 1, 1, 1) ;
  			newstyle.hover.textColor = new Color(1, 1, 1, 1) ;
		}
		if (f == 0)
		{
  			newstyle.normal.textColor = new Color(0.5f,0.5f,0.5f, 1) ;
  			newstyle.hover.textColor = new Color(0.5f,0.5f,0.5f, 1) ;
  			newstyle.active.textColor = new Color(0.5f,0.5f,0.5f, 1) ;
		}
  		return newstyle ;
 	}
	
	/* f=1 - active style f=0 - inactive style */
	private GUIStyle getStyle1(float f)
	{
  		// Same as getStyle, except that f = 0 gives yellow text, which OnGUI uses to mark the
  		// selected category button.
  		GUIStyle newstyle0 = GUI.skin.GetStyle("Button");
  		GUIStyle newstyle ;
			
  		newstyle = new GUIStyle(newstyle0) ;
  		if (f == 1)
  		{
  			newstyle.normal.textColor = new Color(1, 1, 1, 1) ;
  			newstyle.hover.textColor = new Color(1, 1, 1, 1) ;
		}
		if (f == 0)
		{
  			newstyle.normal.textColor = new Color(1,1,0, 1) ;
  			newstyle.hover.textColor = new Color(1,1,0, 1) ;
  			newstyle.active.textColor = new Color(1,1,0, 1) ;
		}
  		return newstyle ;
 	}
	
	void OnGUI()
	{
		// Nothing is drawn until an item list exists.
		if (gItems == null)
		{
			return;
		}
		// scale to the design coordinates
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), 
					Quaternion.identity, 
        			new Vector3(Screen.width/Context.getDesignWidth(), 
        						Screen.height/Context.getDesignHeight(), 1));
		
		// All rectangles below are given in design units from getX and getY, and the matrix set
		// above stretches them to the real screen.
		ctx = Context.getContext();
		ctx.setGUIStyle();
		
		GUIStyle labelStyle = getLabelStyle() ;
		labelStyle.alignment = TextAnchor.UpperCenter;
		String name ;
		String productLabel = "" ;
		if (gItems[curInd].type == Context.CONTENT_TYPE_MODEL)
			productLabel = "Model: ";
		if (gItems[curInd].type == Context.CONTENT_TYPE_EXT_MODEL)
			productLabel = "Model: ";
		if (gItems[curInd].type == Context.CONTENT_TYPE_LAND)
			productLabel = "Field: ";

		String action = "Select";

		name = productLabel+gItems[curInd].title+"\n\nDescription: "+gItems[curInd].description;
		name = productLabel+gItems[curInd].title+"\n"+gItems[curInd].description;
		// APP_BOATS1 labels the action button Start instead of Select and resets the item's own
		// curInd to 0 each frame.
		if (ctx.modelType == Context.APP_BOATS1)
		{
			productLabel = "" ;
			action = "Start";
			name = productLabel+gItems[curInd].title+"\n\n"+gItems[curInd].description;
      		gItems[curInd].curInd = 0 ;
		}
		
		// Draw the title
		labelStyle.normal.textColor = new Color(1,1,0, 1) ;
 		labelStyle.hover.textColor = new Color(1,1,0, 1) ;
		GUI.Label(new Rect(getX(0.17f), getY(0.06f), getX(0.66f), getY(0.1f)), gItems[curInd].title, labelStyle);
		
		// draw the description
		labelStyle.normal.textColor = new Color(1,1,1, 1) ;
 		labelStyle.hover.textColor = new Color(1,1,1, 1) ;
		GUI.Label(new Rect(getX(0.17f), getY(0.14f), getX(0.66f), getY(0.3f)), gItems[curInd].description, labelStyle);
		
		String tiString = "Price: "+gItems[curInd].formattedPrice ;
		if (gItems[curInd].state != Context.GS_NOT_READY)
		{
			tiString = "" ;
		}
		tiString = "" ;
		
		// Status text follows item state. States not listed keep "Available", and an active order
		// (orderState 1) overrides every state.
		String stString = "Status: Available" ;
		if (gItems[curInd].state == Context.GS_READY)
			stString = "Status: Ready" ;
		if (gItems[curInd].state == Context.GS_INSTALLED)
			stString = "Status: Ready" ;
		if (gItems[curInd].state == Context.GS_NOT_READY)
			stString = "Status: In Store" ;
		if (gItems[curInd].state == Context.GS_DOWNLOADING)
			stString = "Status: Downloading, Please Wait..." ;
		if (gItems[curInd].state == Context.GS_COMING_SOON)
			stString = "Status: Coming Soon" ;
		if (gItems[curInd].state == Context.GS_FAILED)
			stString = "Status: Download Failed" ;
		if (gItems[curInd].state == Context.GS_WAITING)
			stString = "Status: Waiting to Download" ;
		if (gItems[curInd].state == Context.GS_CANCELED)
			stString = "Status: Download Cancelled" ;
		if (gItems[curInd].orderState == 1)
		{
			stString = "Status: Ordering..." ;
			tiString = "" ;
		}

		// Navigation buttons previous and next
		if (GUI.Button(new Rect(getX(0.05f), getY(0.45f), getX(0.2f), getY(0.09f)), "Previous"))
        {
        	// change the place
        	retryImageDownload() ;
			curInd = Context.getPrev(gItems, curInd, type, modelType) ;
		}

		if(GUI.Button(new Rect(getX(0.75f), getY(0.45f), getX(0.2f), getY(0.09f)), "Next"))
        {
        	retryImageDownload() ;
        	curInd = Context.getNext(gItems, curInd, type, modelType) ;
		}
				 
		// All four category buttons start white, and the one matching modelType turns yellow.
		GUIStyle newstyle1 = getStyle1(1) ;
		GUIStyle newstyle2 = getStyle1(1) ;
		GUIStyle newstyle3 = getStyle1(1) ;
		GUIStyle newstyle4 = getStyle1(1) ;
		if (modelType == Context.APP_SAILING_TYPE_LAND)
			newstyle1 = getStyle1(0) ;
		if (modelType == Context.APP_SAILING_TYPE_AIR)
			newstyle2 = getStyle1(0) ;
		if (modelType == Context.APP_SAILING_TYPE_WATER)
			newstyle3 = getStyle1(0) ;
		if (modelType == Context.APP_SAILING_TYPE_RALL)
			newstyle4 = getStyle1(0) ;

				
		if (type == Context.CONTENT_TYPE_MODEL)
		{	 
	         // Each category button sets modelType, then steps curInd back one before
	         // Context.getNext picks an item of that category; at index 0, getNext is handed -1.
	         if (GUI.Button(new Rect(getX(0.05f), getY(0.59f), getX(0.2f), getY(0.09f)), "Planes", newstyle2))
    	     {
    	     	modelType = Context.APP_SAILING_TYPE_AIR ;
				curInd-- ;
    	     	curInd = Context.getNext(gItems, curInd, type, modelType) ;
			}
	         if (GUI.Button(new Rect(getX(0.05f), getY(0.68f), getX(0.2f), getY(0.09f)), "Helis", newstyle1))
    	     {
    	     	modelType = Context.APP_SAILING_TYPE_LAND ;
    	     	curInd-- ;
    	     	curInd = Context.getNext(gItems, curInd, type, modelType) ;
			}
			if (GUI.Button(new Rect(getX(0.05f), getY(0.77f), getX(0.2f), getY(0.09f)), "Boats", newstyle3))
    	     {
    	     	modelType = Context.APP_SAILING_TYPE_WATER ;
    	     	curInd-- ;
    	     	curInd = Context.getNext(gItems, curInd, type, modelType) ;
			}
	         if (GUI.Button(new Rect(getX(0.05f), getY(0.86f), getX(0.2f), getY(0.09f)), "Cars", newstyle4))
    	     {
    	     	modelType = Context.APP_SAILING_TYPE_RALL ;
    	     	curInd-- ;
    	     	curInd = Context.getNext(gItems, curInd, type, modelType) ;
			}

        }
		else if (type == Context.CONTENT_TYPE_LAND)
		{
	         // Landscape menus reuse the same four modelType values for field categories, so each
	         // button's highlight still follows its modelType.
	         if (GUI.Button(new Rect(getX(0.05f), getY(0.59f), getX(0.2f), getY(0.09f)), "Plane/Heli Fileds", newstyle1))
    	     {
    	     	modelType = Context.APP_SAILING_TYPE_LAND ;
    	     	curInd-- ;
    	     	curInd = Context.getNext(gItems, curInd, type, modelType) ;
			}
	         if (GUI.Button(new Rect(getX(0.05f), getY(0.68f), getX(0.2f), getY(0.09f)), "Heli Only Fields", newstyle2))
    	     {
    	     	modelType = Context.APP_SAILING_TYPE_AIR ;
    	     	curInd-- ;
    	     	curInd = Context.getNext(gItems, curInd, type, modelType) ;
			}
			if (GUI.Button(new Rect(getX(0.05f), getY(0.77f), getX(0.2f), getY(0.09f)), "Boat Fields", newstyle3))
    	     {
    	     	modelType = Context.APP_SAILING_TYPE_WATER ;
    	     	curInd-- ;
    	     	curInd = Context.getNext(gItems, curInd, type, modelType) ;
			}
	         if (GUI.Button(new Rect(getX(0.05f), getY(0.86f), getX(0.2f), getY(0.09f)), "Car Fields", newstyle4))
    	     {
    	     	modelType = Context.APP_SAILING_TYPE_RALL ;
    	     	curInd-- ;
    	     	curInd = Context.getNext(gItems, curInd, type, modelType) ;
			}
        }

		// APP_BOATS1 gets neither a Main Menu nor a Restore button. Restore shows only while
		// ctx.getUse() is false, and after one press the greyed replacement is drawn and its
		// clicks are ignored.
		if (ctx.modelType != Context.APP_BOATS1)
		{
			if(GUI.Button(new Rect(getX(0.01f), getY(0.01f), getX(0.15f), getY(0.15f)), "Main\nMenu"))
	        {
			   Application.LoadLevel(Context.LEVEL_MENU);
			}
       		
			if (ctx.getUse() == false)
       		{
	         if (purchaseRestored > 0)
	         {
	           GUI.Button(new Rect(getX(0.84f), getY(0.01f), getX(0.15f), getY(0.15f)), "Restore\nRequested", getStyle(0));
	         }
	         else
	         { 
	           	if(GUI.Button(new Rect(getX(0.84f), getY(0.01f), getX(0.15f), getY(0.15f)), "Restore\nPurchases"))
    	    	{
		    		purchaseRestored = 1 ;
		    	}
			 }
	        } 
        }
		
		labelStyle = getLabelStyle() ;
		labelStyle.alignment = TextAnchor.UpperCenter;
		// With purchases disabled, owned items get their status and action button, and NOT_READY
		// items get a notice and a grey Buy button that does nothing; other states add nothing.
		// The return then skips pack offers, Retry, Cancel and the rotSpeed update.
		if (ctx.purchaseEnabled == false)
		{
			// could be that we have everything or this is a "coming soon" or "download failed" item
			if (gItems[curInd].state == Context.GS_INSTALLED || gItems[curInd].state == Context.GS_READY )
			{
				// we have this one
				name = stString ;
				GUI.Label(new Rect(getX(0.3f), getY(0.75f), getX(0.4f), getY(0.1f)), name, labelStyle);

				if(GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), action))
    	    	{
					// Choosing stores the index as the current landscape or model and calls
					// getProperModel or getProperLandscape on the Context. It then loads
					// LEVEL_PLAY for APP_BOATS1, otherwise LEVEL_MENU.
					if (gItems[curInd].type == Context.CONTENT_TYPE_LAND)
					{
						ctx.curLandscape = curInd ;
						ctx.getProperModel() ;
					}
					else
					{
						ctx.curModel = curInd ;
						ctx.getProperLandscape() ;
					}
				   	Application.LoadLevel(ctx.modelType == Context.APP_BOATS1 ? Context.LEVEL_PLAY : Context.LEVEL_MENU);
				}
			}
			else if (gItems[curInd].state == Context.GS_NOT_READY)
			{
				name = "\"In Game Purchases\" is disabled on this device." ;
				name += "\nEnable \"In Game Purchases\" in order to buy this content" ;
				GUI.Label(new Rect(getX(0.1f), getY(0.75f), getX(0.9f), getY(0.2f)), name, labelStyle);
				if(GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Buy", getStyle(0)))
    	    	{
				}
			}
			return ;
		}
		
		// do we have a special item for this one's model
		float packXpos = 0 ;
		float packYpos = 0 ;
		if (ctx.internetConnect == true)
		{
			packXpos = getX(0.75f) ;
			packYpos = getY(0.65f) ;
			for (int i=0; i < ctx.getPackOfferID().Length; i++)
        	{
	    		if (ctx.getPackOffer()[i] == true)
    		{
    			if (i==0)
    			{
    				packYpos = getY(0.75f) ;
    			}
				if (i==1)
    			{
    				packYpos = getY(0.85f) ;
    			}
    			// A click rechecks the connection and buys the pack by its ID only if still
    			// online.
    			if(GUI.Button(new Rect(packXpos, packYpos, getX(0.2f), getY(0.1f)), ctx.getPackOfferTitle()[i]))
    	    	{
					if (Context.debugFlag)
					{
		 				Debug.Log("Buy: checking if we have Internet access") ;
		 			}		 	
		 			ctx.checkInternet();
					if (Context.debugFlag)
					{
		 				Debug.Log("Buy: Internet access="+ctx.internetConnect) ;
		 			}		 	
		 			
		 			if (ctx.internetConnect == true)
		 			{
				    	ctx.purchaseSpecialItem(ctx.getPackOfferID()[i]);
				    }
				}
			}
        	}
		}
				 
		labelStyle.alignment = TextAnchor.UpperCenter;
		if (ctx.internetConnect == true)
		{
			GUI.Label(new Rect(getX(0.2f), getY(0.75f), getX(0.6f), getY(0.2f)), stString+"\n"+tiString, labelStyle);
		}
		
		// The Buy button style is white when the item can be bought (NOT_READY) and grey
		// otherwise.
		if (gItems[curInd].state == Context.GS_NOT_READY)
		{
			newstyle1 = getStyle(1) ;
		}
		else
		{
			newstyle1 = getStyle(0) ;
		}
		newstyle1.alignment = TextAnchor.UpperCenter  ;

		// Unlike the purchase-disabled branch above, APP_BOATS1 loads LEVEL_PLAY here without
		// calling getProperModel or getProperLandscape. Other apps store the index, call the
		// matching Context method and return to LEVEL_MENU.
		if (gItems[curInd].state == Context.GS_INSTALLED || gItems[curInd].state == Context.GS_READY)
		{
			newstyle1.alignment = TextAnchor.MiddleCenter  ;
			if(GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), action))
    	    {
				if (gItems[curInd].type == Context.CONTENT_TYPE_LAND)
				{
					ctx.curLandscape = curInd ;
				}
				else
				{
					ctx.curModel = curInd ;
				}
				if (ctx.modelType == Context.APP_BOATS1)
				{
					Application.LoadLevel(Context.LEVEL_PLAY);
				}
				else
				{
					if (gItems[curInd].type == Context.CONTENT_TYPE_LAND)
					{
						ctx.curLandscape = curInd ;
						Debug.Log("Before getProperModel "+ctx.curModel) ;
						ctx.getProperModel() ;
						Debug.Log("Before getProperModel "+ctx.curModel) ;
					}
					else
					{
						ctx.curModel = curInd ;
						Debug.Log("Before getProperLandscape "+ctx.curLandscape) ;
						ctx.getProperLandscape() ;
						Debug.Log("After getProperLandscape "+ctx.curLandscape) ;
					}
					Application.LoadLevel(Context.LEVEL_MENU);
				}
			}
		}
		
		// Failed or cancelled downloads show an offline notice or a Retry button. Retry rechecks
		// the connection. If offline, it clears internetConnectOld so that Start reloads content
		// once a connection returns, and the notice drawn in the click branch lasts only that
		// frame. If online, it marks the item GS_WAITING.
		if (gItems[curInd].state == Context.GS_FAILED || gItems[curInd].state == Context.GS_CANCELED )
		{
			if (ctx.internetConnect == false)
			{
				name = "No Internet connection." ;
				name += "\nConnect to Internet in order to download this content" ;
				labelStyle = getLabelStyle() ;
				labelStyle.alignment = TextAnchor.UpperCenter;
				GUI.Label(new Rect(getX(0), getY(0.75f), getX(1.0f), getY(0.2f)), name, labelStyle);
				
			}
			else
			{
				newstyle1 = getStyle(1) ;
				if(GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Retry", newstyle1))
    	    	{
		 			if (Context.debugFlag)
					{
    	    			Debug.Log("Buy: Download the content again") ;
    	    			}
		 			ctx.checkInternet();
					if (Context.debugFlag)
					{
		 				Debug.Log("Buy: Internet access="+ctx.internetConnect) ;
		 			}		 	
		 			
		 			if (ctx.internetConnect == false)
		 			{
		 				ctx.internetConnectOld = false ;
						name = "No Internet connection." ;
						name += "\nConnect to Internet in order to download this content" ;
						labelStyle = getLabelStyle() ;
						labelStyle.alignment = TextAnchor.UpperCenter;
						GUI.Label(new Rect(getX(0), getY(0.75f), getX(1.0f), getY(0.2f)), name, labelStyle);

					}
					else
					{
						gItems[curInd].state = Context.GS_WAITING ;
					    if (Context.debugFlag)
					    {
					    	Debug.Log("####### Download again: "+gItems[curInd].productIdentifier) ;
					    }
					}
		    	}
			}
		}
		
		// A NOT_READY item with no order offers Buy while online, and a click rechecks the
		// connection before calling ctx.purchaseItem. With an order under way, a greyed Ordering
		// button is shown instead.
		if (gItems[curInd].state == Context.GS_NOT_READY)
		{
			if (gItems[curInd].orderState == Context.OS_NONE)
			{
				if (ctx.internetConnect == false)
				{
					name = "No Internet connection." ;
					name += "\nConnect to Internet in order to buy this content" ;
					labelStyle = getLabelStyle() ;
					labelStyle.alignment = TextAnchor.UpperCenter;
					GUI.Label(new Rect(getX(0), getY(0.75f), getX(1.0f), getY(0.2f)), name, labelStyle);
				}
				else
				{
					newstyle1.alignment = TextAnchor.MiddleCenter  ;
					if(GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Buy", newstyle1))
    		    	{
		 				if (Context.debugFlag)
		 				{
		 					Debug.Log("Buy: checking if we have Internet access") ;
		 				}		 	
		 				ctx.checkInternet();
						if (Context.debugFlag)
						{
		 					Debug.Log("Buy: Internet access="+ctx.internetConnect) ;
		 				}		 	
		 			
		 				if (ctx.internetConnect == false)
		 				{
		 					ctx.internetConnectOld = false ;
							name = "No Internet connection." ;
							name += "\nConnect to Internet in order to buy this content" ;
							labelStyle = getLabelStyle() ;
							labelStyle.alignment = TextAnchor.UpperCenter;
							GUI.Label(new Rect(getX(0), getY(0.75f), getX(1.0f), getY(0.2f)), name, labelStyle);
						}
						else
						{
			    	 		ctx.purchaseItem(gItems[curInd]);
			    	 	}	
					}
				}
			}
			else
			{
				GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Ordering...", getStyle(0));
			}
		}
				
		// Cancel appears while downloading or ordering but acts only when a download object
		// exists. It then disposes that object, marks the item GS_CANCELED and decrements
		// ctx.dStarted.
		if (gItems[curInd].state == Context.GS_DOWNLOADING || gItems[curInd].orderState == Context.OS_ORDERING)
		{
			if(GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Cancel", getStyle(0)))
    	    {
				if (gItems[curInd].download != null)
				{
					gItems[curInd].download.Dispose();
					gItems[curInd].state = Context.GS_CANCELED ;
				    ctx.dStarted-- ;
				}
			}
		}
		
		// Spin speed signals state: 80 while ordering, 180 while downloading, 110 while waiting
		// and 20 otherwise. Ordering is checked first.
		if (gItems[curInd].orderState == Context.OS_ORDERING)
		{
			rotSpeed = 80.0f ;
		}
		else if (gItems[curInd].state == Context.GS_DOWNLOADING)
			rotSpeed = 180.0f ;
		else if (gItems[curInd].state == Context.GS_WAITING)
			rotSpeed = 110.0f ;
		else 
			rotSpeed = 20.0f ;
	}
	
	/// <summary>
	/// Clamps f to 0..1 and scales it by the design width, so getX(1.5) equals getX(1) and
	/// getX(-0.2) is 0; getY does the same with the design height.
	/// </summary>
	private float getX(float f)
	{
		if (f < 0) f = 0 ;
		if (f > 1) f = 1 ;
		return Context.getDesignWidth()*f ;
	}
	
	private float getY(float f)
	{
		if (f < 0) f = 0 ;
		if (f > 1) f = 1 ;
		return Context.getDesignHeight()*f ;
	}
	
	/// <summary>
	/// Only the first item still marked IMG_REQUESTED goes back to IMG_NEW; the others keep their
	/// mark until later calls.
	/// </summary>
	private void retryImageDownload()
	{
		for (int i=0; i < gItems.Length; i++)
		{
			if (gItems[i].showState == Context.IMG_REQUESTED)
			{
				gItems[i].showState = Context.IMG_NEW ;
				break ;
			}
		}
	}				
	
}
