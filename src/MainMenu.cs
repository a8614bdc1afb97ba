/*
 * Runs a settings menu for a radio-controlled vehicle simulator. Start creates the chosen model
 * and landscape, then freezes and mutes the model so it can sit on display. Update spins the model
 * and aims this camera at it, and OnPreCull keeps a sky dome wrapped around the camera. OnGUI
 * draws one screen per pass, chosen by menuState, and each screen's buttons write choices straight
 * into the shared Context (model, field, wind, controls, camera, skill) before setting menuState
 * back to the main menu. The menu is left by loading the purchase or play level, with handoff data
 * placed in PurchaseMenu's static fields first, or through exitFlag, which Update turns into
 * Application.Quit. All layout is in fractions of a design-size canvas that GUI.matrix scales to
 * the real screen.
 */
using UnityEngine;

public class MainMenu: MonoBehaviour {

    /// <summary>
    /// Fetched again from Context.getContext() in Start, Update, OnGUI and on the exit and
    /// wind-detail screens rather than cached once; every screen reads and writes the user's
    /// settings through it.
    /// </summary>
    Context ctx = null;
    /// <summary>
    /// Chooses which screen OnGUI draws. It is compared only against Context.LEVEL_* constants and
    /// starts on the main menu.
    /// </summary>
    float menuState = Context.LEVEL_MENU;
    /// <summary>
    /// Wind strength slider value in percent, from 0 to 200. It is a field, so it survives leaving
    /// and reopening the wind-detail screen, and it reaches ctx.windCoef divided by 100.
    /// </summary>
    float strength = 100;
    Vector3 pos;
    /// <summary>
    /// Set by the Exit button; the next Update call sees it and quits the application.
    /// </summary>
    bool exitFlag = false;
    /// <summary>
    /// Found by name in OnPreCull on the first pass and switched off on later culls while the sky
    /// dome is placed.
    /// </summary>
    GameObject light;
    TOD_Sky sky;
    /// <summary>
    /// Wind direction slider value in degrees, from -180 to 180, copied to ctx.windDir on every
    /// wind-detail pass.
    /// </summary>
    float dir;

    void Awake () {
    }

    void Start () {
    ctx = Context.getContext();
    // With no context nothing is created, and Update and OnPreCull also return early on a null
    // context.
    if(ctx == null) return;
     // The model must be created here before the lookups below can find its Rigidbody and sound
     // components.
     ctx.instantiateModel();
    ctx.instantiateLandscape();
        RenderSettings.ambientLight = new Color(0.5f,0.5f,0.5f); 
        if(ctx.model != null) {
           Rigidbody p = ctx.model.GetComponent<Rigidbody>();
           if(p != null) {
              // Kinematic, so physics neither drops the display model nor fights the rotation that
              // Update applies through its transform.
              p.isKinematic = true;
           }
            // Both the GameObject's AudioSource and the model's own sound control are muted, so
            // the display model stays silent while the menu is open.
            if(ctx.model.gameObject.audio != null) {
               ctx.model.gameObject.audio.mute = true;
            }
            ModelControl modelControl = ctx.model.GetComponent<ModelControl>();
            if(modelControl != null) {
                  modelControl.muteSound(true);
             }
        }
        // Logs the purchase screen's static start types, which OnGUI_Main sets before loading that
        // level.
        Debug.Log("MainMenu PurchaseMenu.modelTypeStart=" + PurchaseMenu.modelTypeStart +
           " PurchaseMenu.landTypeStart=" + PurchaseMenu.landTypeStart);
    }

    void Update() {
        ctx = Context.getContext();
        if(ctx == null) return;
        // With no model object there is nothing to aim at or spin, and Escape is ignored as well.
        if(ctx.modelObject == null) return;
        // Escape from the main menu opens the exit screen, leaves the exit screen where it is, and
        // from any sub-screen returns to the main menu. The early return skips aiming and spinning
        // for that frame.
        if (Input.GetKeyDown(KeyCode.Escape)) {
               if(menuState == Context.LEVEL_MENU) {
                  menuState = Context.LEVEL_EXIT;
               }
               else
               if(menuState == Context.LEVEL_EXIT) {
                  menuState = Context.LEVEL_EXIT;
               }
               else {
                  menuState = Context.LEVEL_MENU;
               }
              return;
          }
           // Aims this camera at a point one unit above the model's local position, so the view
           // centres slightly above the model's origin.
           Vector3 p = ctx.modelObject.transform.localPosition;
           p.y = p.y+1;
           transform.LookAt(p);                  

         // Rotate with Vector3.up spins the model about its own up axis at ctx.rotSpeed degrees
         // per second; for example, at 30 and a 0.02 s frame it turns 0.6 degrees.
         ctx.modelObject.transform.Rotate(Vector3.up * Time.deltaTime * ctx.rotSpeed);  
         // OnGUI runs after Update within a frame, so the quit happens on the frame after the Exit
         // button sets the flag.
         if(exitFlag)  
              Application.Quit();
      }
      
      /// <summary>
      /// Unity calls this for the camera this component sits on, before that camera culls, so the
      /// sky dome is moved before each render.
      /// </summary>
      protected void OnPreCull() 
    {
        if(ctx == null)
          return;
        // The first pass only looks up the sky component and the light; the dome is placed from
        // the next cull onward. If ctx.skyDome is missing, sky stays null and the lookup repeats
        // on every cull.
        if(sky == null) {
             if(ctx.skyDome)
                sky = ctx.skyDome.GetComponent<TOD_Sky>();
             light = GameObject.Find ("DirectionalLight");
         }
         else {
             light.active = false;
             // The scale follows 95 percent of the far clip distance, so a far plane of 1000 gives
             // a scale of 950 on each axis. Centring the dome on the camera keeps it around the
             // view wherever the camera moves.
             float half_depth = 0.95f * camera.farClipPlane;
             sky.transform.localScale = new Vector3(half_depth, half_depth, half_depth);
             sky.transform.position = transform.position;
         }
    }
      
      void OnGUI() {
     ctx = Context.getContext();
     // Maps the design canvas onto the screen; for example, a 1920-pixel-wide screen with a design
     // width of 960 scales x by 2, so every Rect built from getX and getY is in design units.
     GUI.matrix = Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity, new Vector3 (Screen.width / Context.getDesignWidth (),
          Screen.height / Context.getDesignHeight (), 1));
          ctx.setGUIStyle();
          // While the context's exit flag reads 1, every OnGUI pass forces the exit screen, which
          // overrides any other state a button set on the previous pass.
          if(ctx.getExitFlag() == 1) menuState = Context.LEVEL_EXIT;

          // At most one screen is drawn per pass, and a menuState that matches none of these draws
          // nothing.
          if(menuState == Context.LEVEL_MENU) {
                OnGUI_Main();
          }
          else
          if(menuState == Context.LEVEL_CTLMODE) {
                OnGUI_Controls();
          }          
          else
          if(menuState == Context.LEVEL_CTLHELP) {
                OnGUI_ControlsHelp();
          }               
          else
          if(menuState == Context.LEVEL_CAMERA) {
                OnGUI_Camera();
          }
          else
          if(menuState == Context.LEVEL_SKILL) {
                OnGUI_Skill();
          }
          else
          if(menuState == Context.LEVEL_LANDOBJECTS) {
                OnGUI_LandObjects();
          }          
          else
          if(menuState == Context.LEVEL_RESTRICTED) {
                OnGUI_Restricted();
          }
          else
          if(menuState == Context.LEVEL_WEATHER) {
                 OnGUI_Weather();
          }
          else
          if(menuState == Context.LEVEL_WEATHER1) {
                 OnGUI_Weather1();
          }
          else
          if(menuState == Context.LEVEL_EXIT) {
                OnGUI_Exit();
          }      
   }
    
   void OnGUI_Main() {
          // Two columns of four buttons sit at 0.15 and 0.55 of the width, in rows 0.15 apart
          // starting at 0.15, each 0.3 wide and 0.1 tall. r6 starts at 0.35, so the 0.3-wide Start
          // button is centred.
          Rect r1 = new Rect (getX (0.15f), getY(0.15f), getX(0.3f), getY(0.1f));
          Rect r2 = new Rect (getX (0.15f), getY(0.3f), getX(0.3f), getY(0.1f));
          Rect r3 = new Rect (getX (0.15f), getY(0.45f), getX(0.3f), getY(0.1f));          
          Rect r4 = new Rect (getX (0.15f), getY(0.6f), getX(0.3f), getY(0.1f));   

          Rect r7 = new Rect (getX (0.55f), getY(0.15f), getX(0.3f), getY(0.1f));
          Rect r8 = new Rect (getX (0.55f), getY(0.3f), getX(0.3f), getY(0.1f));
          Rect r9 = new Rect (getX (0.55f), getY(0.45f), getX(0.3f), getY(0.1f));          
          Rect r10 = new Rect (getX (0.55f), getY(0.6f), getX(0.3f), getY(0.1f));   

          Rect r6 = new Rect (getX (0.35f), getY(0.85f), getX(0.3f), getY(0.1f));

          // Titles longer than 15 characters drop the "Model: " prefix to keep the button text
          // short.
          string s = "Model: " + ctx.modelItems[ctx.curModel].title;
          if(ctx.modelItems[ctx.curModel].title.Length > 15) {
             s = ctx.modelItems[ctx.curModel].title;
          }
          // The handoff to the purchase scene goes through PurchaseMenu's static fields, which are
          // all set before LoadLevel replaces the scene.
          if (GUI.Button (r1,  s)) {
             PurchaseMenu.gInd = ctx.curModel;
             PurchaseMenu.gItems = ctx.modelItems;
             PurchaseMenu.type = Context.CONTENT_TYPE_MODEL;
             PurchaseMenu.modelTypeStart = ctx.getModelGameItem(ctx.curModel).mType;
             Application.LoadLevel(Context.LEVEL_PURCHASE); 
          }
          if(ctx.curSkill == 1) s = "Control rates: Low";
          if(ctx.curSkill == 2) s = "Control rates: Medium";
          if(ctx.curSkill == 3) s = "Control rates: High";
          if (GUI.Button (r2, s)) {
               menuState = Context.LEVEL_SKILL;
          }  
          if(ctx.controlMode == 1) s = "Controller: Mode1";
          if(ctx.controlMode == 2) s = "Controller: Mode2";
          if(ctx.controlMode == 3) s = "Controller: Mode3";
          if(ctx.controlMode == 4) s = "Controller: Mode4";
          // Boats and cars show their throttle side instead of a stick mode, since OnGUI_Controls
          // offers them only modes 5 and 6.
          if((ctx.mType == Context.M_BOAT) || (ctx.mType == Context.M_CAR)) {
              if(ctx.controlModeBoat == 5) s = "Throttle on Right";
              if(ctx.controlModeBoat == 6) s = "Throttle on Left";         
          }
          if (GUI.Button (r3,  s)) {
              menuState = Context.LEVEL_CTLMODE;
        }
        if (GUI.Button (r4,  "Controls Help")) {
              menuState = Context.LEVEL_CTLHELP;
        }
        s = "Field: " + ctx.landItems[ctx.curLandscape].title;
          if (GUI.Button (r7,  s)) {
             PurchaseMenu.gInd = ctx.curLandscape;
             PurchaseMenu.gItems = ctx.landItems;
             PurchaseMenu.type = Context.CONTENT_TYPE_LAND;
             GameItem land = ctx.getLandGameItem(ctx.curLandscape); 
             // Later checks override earlier ones. A field with landBoatFlag 0 starts as LAND,
             // becomes AIR if it allows only helicopters, and becomes RALL if landCarFlag is 1.
             // For example, boat 1 with car 1 ends as RALL, and boat 1 alone ends as WATER.
             if(land.landBoatFlag == 0)
                 PurchaseMenu.landTypeStart = Context.APP_SAILING_TYPE_LAND;
             if((land.landHeliFlag == 1) && (land.landPlaneFlag == 0) && (land.landBoatFlag == 0) && (land.landCarFlag == 0))
                 PurchaseMenu.landTypeStart = Context.APP_SAILING_TYPE_AIR;
             if(land.landBoatFlag == 1)
                 PurchaseMenu.landTypeStart = Context.APP_SAILING_TYPE_WATER;
             if(land.landCarFlag == 1)
                 PurchaseMenu.landTypeStart = Context.APP_SAILING_TYPE_RALL;
             Application.LoadLevel(Context.LEVEL_PURCHASE); 
          } 
          s = "Wind: " + ctx.wName[ctx.curWind];
          if (GUI.Button (r8,  s)) {
             menuState = Context.LEVEL_WEATHER;
          }  
          // These lines run on every pass that shows the main menu and rewrite ctx.camMode. Game
          // mode 0 has no player camera, game mode 1 turns the normal camera into the player
          // camera, and G_BALPOP1 always uses the player camera.
          if((ctx.getGX().getGameMode() == 0) && (ctx.camMode == Context.CM_PLAYER)) ctx.camMode = Context.CM_NORMAL;
          if((ctx.getGX().getGameMode() == 1) && (ctx.camMode == Context.CM_NORMAL)) ctx.camMode = Context.CM_PLAYER; 
          if((ctx.gType == Context.G_BALPOP1) && (ctx.camMode == Context.CM_NORMAL)) ctx.camMode = Context.CM_PLAYER;
           // Helicopters and planes use TOP, FRONT and OBJECT1, while other types use OBJECT2,
           // OBJECT3 and OBJECT4 in their place, pair by pair, so a camera chosen for one vehicle
           // class is swapped to its counterpart after a model change.
           if((ctx.mType == Context.M_HELI) || (ctx.mType == Context.M_PLANE)) { 
              if(ctx.camMode == Context.CM_OBJECT2) ctx.camMode = Context.CM_TOP;
              if(ctx.camMode == Context.CM_OBJECT3) ctx.camMode = Context.CM_FRONT;
              if(ctx.camMode == Context.CM_OBJECT4) ctx.camMode = Context.CM_OBJECT1;
              
           }
           else {
              if(ctx.camMode == Context.CM_TOP) ctx.camMode = Context.CM_OBJECT2;
              if(ctx.camMode == Context.CM_FRONT) ctx.camMode = Context.CM_OBJECT3;
              if(ctx.camMode == Context.CM_OBJECT1) ctx.camMode = Context.CM_OBJECT4;
           }
           // camMode1 through camMode8 hold the display names for the eight CM_ values, in this
           // order.
           if(ctx.camMode == Context.CM_NORMAL) s = ctx.camMode1;
           if(ctx.camMode == Context.CM_TOP) s = ctx.camMode2;
           if(ctx.camMode == Context.CM_FRONT) s = ctx.camMode3;
           if(ctx.camMode == Context.CM_OBJECT1) s = ctx.camMode4;
           if(ctx.camMode == Context.CM_OBJECT2) s = ctx.camMode5;
           if(ctx.camMode == Context.CM_OBJECT3) s = ctx.camMode6;
           if(ctx.camMode == Context.CM_OBJECT4) s = ctx.camMode7;
           if(ctx.camMode == Context.CM_PLAYER) s = ctx.camMode8;
           if (GUI.Button (r9, "Camera: " + s)) {
              menuState = Context.LEVEL_CAMERA;
          }
       if (GUI.Button (r10,  "Our Simulators")) {
              Application.OpenURL("http://rcsims.example");                
        }
        // Loads the play level with the Context settings as they stand at this moment.
        if (GUI.Button (r6, "Start")) {
            Application.LoadLevel(Context.LEVEL_PLAY);
          }
       }
   
   
   void OnGUI_Main_Old() {
          string s = "Model: " + ctx.modelItems[ctx.curModel].title;
          if (GUI.Button (new Rect (getX (0.15f), getY(0.15f), getX(0.3f), getY(0.1f)),  s)) {
             PurchaseMenu.gInd = ctx.curModel;
             PurchaseMenu.gItems = ctx.modelItems;
             PurchaseMenu.type = Context.CONTENT_TYPE_MODEL;
             Application.LoadLevel(Context.LEVEL_PURCHASE); 
          }
          if(ctx.curSkill == 1) s = "Control rates: Low";
          if(ctx.curSkill == 2) s = "Control rates: Medium";
          if(ctx.curSkill == 3) s = "Control rates: High";
          if (GUI.Button (new Rect (getX (0.15f), getY(0.3f), getX(0.3f), getY(0.1f)),  s)) {
               menuState = Context.LEVEL_SKILL;
          }
          s = "Field: " + ctx.landItems[ctx.curLandscape].title;
          if (GUI.Button (new Rect (getX (0.15f), getY(0.45f), getX(0.3f), getY(0.1f)),  s)) {
             PurchaseMenu.gInd = ctx.curLandscape;
             PurchaseMenu.gItems = ctx.landItems;
             PurchaseMenu.type = Context.CONTENT_TYPE_LAND;
             Application.LoadLevel(Context.LEVEL_PURCHASE); 
          } 
          s = "Wind: " + ctx.wName[ctx.curWind];
          if (GUI.Button (new Rect (getX (0.15f), getY(0.6f), getX(0.3f), getY(0.1f)),  s)) {
             menuState = Context.LEVEL_WEATHER;
          }           
           if((ctx.mType == Context.M_HELI) && (ctx.lType == Context.L_DEFAULT)) {
              if(ctx.curLandobject == 0) s = "Objects: " + ctx.oName1;
              if(ctx.curLandobject == 1) s = "Objects: " + ctx.oName2;
              if(ctx.curLandobject == 2) s = "Objects: " + ctx.oName3;
              if (GUI.Button (new Rect (getX (0.15f), getY(0.75f), getX(0.3f), getY(0.1f)),  s)) {
              menuState = Context.LEVEL_LANDOBJECTS;
              }
            }
            if (GUI.Button (new Rect (getX (0.55f), getY(0.15f), getX(0.3f), getY(0.1f)), "Start")) {
               Application.LoadLevel(Context.LEVEL_PLAY);
            }
           if(ctx.controlMode == 1) s = "Controller: Mode1";
           if(ctx.controlMode == 2) s = "Controller: Mode2";
           if(ctx.controlMode == 3) s = "Controller: Mode3";
           if(ctx.controlMode == 4) s = "Controller: Mode4";
           if(ctx.mType == Context.M_BOAT) {
              if(ctx.controlModeBoat == 5) s = "Throttle on Right";
              if(ctx.controlModeBoat == 6) s = "Throttle on Left";         
           }
           if (GUI.Button (new Rect (getX (0.55f), getY(0.3f), getX(0.3f), getY(0.1f)),  s)) {
              menuState = Context.LEVEL_CTLMODE;
          }
          if (GUI.Button (new Rect (getX (0.55f), getY(0.45f), getX(0.3f), getY(0.1f)),  "Controls Help")) {
              menuState = Context.LEVEL_CTLHELP;
          }

        if((ctx.mType != Context.M_BOAT) && (ctx.mType != Context.M_CAR)) { 
              if(ctx.camMode == Context.CM_OBJECT2) ctx.camMode = Context.CM_TOP;
              if(ctx.camMode == Context.CM_OBJECT3) ctx.camMode = Context.CM_FRONT;
              if(ctx.camMode == Context.CM_OBJECT4) ctx.camMode = Context.CM_OBJECT1;
              
           }
           else {
              if(ctx.camMode == Context.CM_TOP) ctx.camMode = Context.CM_OBJECT2;
              if(ctx.camMode == Context.CM_FRONT) ctx.camMode = Context.CM_OBJECT3;
              if(ctx.camMode == Context.CM_OBJECT1) ctx.camMode = Context.CM_OBJECT4;
           }
           if(ctx.camMode == Context.CM_NORMAL) s = ctx.camMode1;
           if(ctx.camMode == Context.CM_TOP) s = ctx.camMode2;
           if(ctx.camMode == Context.CM_FRONT) s = ctx.camMode3;
           if(ctx.camMode == Context.CM_OBJECT1) s = ctx.camMode4;
           if(ctx.camMode == Context.CM_OBJECT2) s = ctx.camMode5;
           if(ctx.camMode == Context.CM_OBJECT3) s = ctx.camMode6;
           if(ctx.camMode == Context.CM_OBJECT4) s = ctx.camMode7;
           if(ctx.camMode == Context.CM_PLAYER) s = ctx.camMode8;
           if (GUI.Button (new Rect (getX (0.55f), getY(0.6f), getX(0.3f), getY(0.1f)), "Camera: " + s)) {
              menuState = Context.LEVEL_CAMERA;
          }
          if((ctx.mType == Context.M_HELI) && (ctx.lType == Context.L_DEFAULT)) {
              if (GUI.Button (new Rect (getX (0.55f), getY(0.75f), getX(0.3f), getY(0.1f)), "Exit")) {
                 menuState = Context.LEVEL_EXIT;
              }
          }
          else {
             if (GUI.Button (new Rect (getX (0.35f), getY(0.85f), getX(0.3f), getY(0.1f)), "Exit")) {
                if(ctx.totalPurchased > 2) {
                   menuState = Context.LEVEL_EXIT;
                }
                else {
                   menuState = Context.LEVEL_EXIT;
                }
             }
          }
     }

   void OnGUI_Controls() {
         // Boats and cars choose only the throttle side (modes 6 and 5), and other types choose
         // one of four stick modes. controlMode and controlModeBoat are separate fields, so one
         // choice leaves the other unchanged, and either button returns straight to the main menu.
         if((ctx.mType == Context.M_BOAT) || (ctx.mType == Context.M_CAR)) {             
              GUIStyle s, s1;
              s = getCtrlStyle(6);
              if (GUI.Button (new Rect (getX (0.1f), getY(0.45f), getX(0.3f), getY(0.1f)), "Throttle on Left", s)) {
                  ctx.controlModeBoat = 6;                    
                  menuState = Context.LEVEL_MENU; 
              }
              s = getCtrlStyle(5);
              if (GUI.Button (new Rect (getX (0.6f), getY(0.45f), getX(0.3f), getY(0.1f)), "Throttle on Right", s)) {
                    ctx.controlModeBoat = 5;                    
                     menuState = Context.LEVEL_MENU; 
              }           
         }
         else
         {
              GUIStyle s;
              s = getCtrlStyle(1);
              if (GUI.Button(new Rect(getX(0.15f), getY(0.2f), getX(0.3f), getY(0.1f)), "Controller: Mode1", s)) {
                      ctx.controlMode = 1;
                      menuState = Context.LEVEL_MENU;
              }
              s = getCtrlStyle(2);
              if (GUI.Button(new Rect(getX(0.15f), getY(0.4f), getX(0.3f), getY(0.1f)), "Controller: Mode2", s)) {
                     ctx.controlMode = 2;
                     menuState = Context.LEVEL_MENU;
              }
              s = getCtrlStyle(3);
              if (GUI.Button(new Rect(getX(0.55f), getY(0.2f), getX(0.3f), getY(0.1f)), "Controller: Mode3", s)) {
                      ctx.controlMode = 3;
                      menuState = Context.LEVEL_MENU;
              }
              
              s = getCtrlStyle(4);
              if (GUI.Button(new Rect(getX(0.55f), getY(0.4f), getX(0.3f), getY(0.1f)), "Controller: Mode4", s)) {
                       ctx.controlMode = 4;
                       menuState = Context.LEVEL_MENU;
              }
          }
   }

   /// <summary>
   /// Yellow when the index matches either field. The two lists use 1–4 and 5–6, so the highlight
   /// marks the setting the current screen edits.
   /// </summary>
   GUIStyle getCtrlStyle(int i) {
       GUIStyle s = getStyle1(1); // white
       if(ctx.controlMode == i || ctx.controlModeBoat == i) s = getStyle1(0); // yellow
       return s;
   }

   void OnGUI_ControlsHelp() {
         string s = string.Empty;
         string s2 = string.Empty;
         string s3 = string.Empty;
         if((ctx.mType == Context.M_BOAT) || (ctx.mType == Context.M_CAR)) {
               // Mode 5 puts steering in the left panel and throttle in the right panel (s2 is
               // drawn on the right), and mode 6 mirrors that. Cars only rename the rudder area to
               // steering.
               if(ctx.controlModeBoat == 5) {
                   s = "Rudder Control Area\n\nSlide sideways controls steering";
                   s2 = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
                   if(ctx.mType == Context.M_CAR)
                         s = "Steering Control Area\n\nSlide sideways controls steering";                   
               }
               if(ctx.controlModeBoat == 6) {
                   s2 = "Rudder Control Area\n\nSlide sideways controls steering";
                   s = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
                   if(ctx.mType == Context.M_CAR)
                         s2 = "Steering Control Area\n\nSlide sideways controls steering";                   
               }
               s3 = "RC Boats use Throttle and Rudder.";
               if(ctx.mType == Context.M_CAR)
                    s3 = "RC Cars use Throtle and Steering.";
               // Every panel, not only Go Back, returns to the main menu, so a tap anywhere on the
               // help closes it.
               if(GUI.Button (new Rect (getX (0.2f), getY(0.1f), getX(0.6f), getY(0.2f)), s3)) {
                   menuState = Context.LEVEL_MENU;
               }
               if(GUI.Button(new Rect(getX(0.01f), getY(0.39f), getX(0.4f), getY(0.6f)), s)) {
                   menuState = Context.LEVEL_MENU;
               }
               if(GUI.Button(new Rect(getX(0.59f), getY(0.39f), getX(0.4f), getY(0.6f)), s2)) {
                   menuState = Context.LEVEL_MENU;
               }
               if(GUI.Button(new Rect(getX(0.42f), getY(0.89f), getX(0.16f), getY(0.1f)), "Go Back")) {
                  menuState = Context.LEVEL_MENU;
               }
               // Keeps boats and cars from also drawing the stick help below.
               return;
         }
               // Mode 1 puts elevator and rudder on the left, throttle and ailerons on the right.
               // Mode 2 swaps throttle with elevator, mode 3 swaps rudder with ailerons, and mode
               // 4 does both swaps. A controlMode outside 1–4 leaves both panels blank.
               if(ctx.controlMode == 1) {
                   s = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\n" +
                        "Up/Down - Elevator\nSideways - Rudder";
                   s2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\n" +
                        "Up/Down - Throttle\nSideways - Ailerons";
               }
               if(ctx.controlMode == 2) {
                   s = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\n" +
                       "Up/Down - Throttle\nSideways - Rudder";
                   s2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\n" +
                       "Up/Down - Elevator\nSideways - Ailerons";

               }
               if(ctx.controlMode == 3) {
                   s = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\n" +
                      "Up/Down - Elevator\nSideways - Ailerons";
                   s2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\n" +
                      "Up/Down - Throttle\nSideways - Rudder";

               }
               if(ctx.controlMode == 4) {
                   s = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\n" +
                      "Up/Down - Throttle\nSideways - Ailerons";
                   s2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\n" +
                      "Up/Down - Elevator\nSideways - Rudder";

               }
         if(ctx.mType == Context.M_BOAT) {
               s3 = "RC Boats use only Throttle and Rudder.\nUse controller Mode1 or Mode4 for 2 stick control,\n" +
                    "or use controller Mode2 or Mode3 for 1 stick control.";
               if(GUI.Button (new Rect (getX (0.2f), getY(0.1f), getX(0.6f), getY(0.2f)), s3)) {
                   menuState = Context.LEVEL_MENU;
               }
         }
         if(GUI.Button(new Rect(getX(0.01f), getY(0.39f), getX(0.4f), getY(0.6f)), s)) {
             menuState = Context.LEVEL_MENU;
         }
         if(GUI.Button(new Rect(getX(0.59f), getY(0.39f), getX(0.4f), getY(0.6f)), s2)) {
              menuState = Context.LEVEL_MENU;
         }
         if(GUI.Button(new Rect(getX(0.42f), getY(0.89f), getX(0.16f), getY(0.1f)), "Go Back")) {
              menuState = Context.LEVEL_MENU;
         }
   }

   void OnGUI_Camera() {
          string s = string.Empty;
          // The first button's label and its effect follow the game mode: the normal camera in
          // mode 0, the player camera in mode 1.
          if(ctx.getGX().getGameMode() == 0) 
                s = ctx.camMode1;
          // G_BALPOP1 sets the player camera as soon as this screen is drawn, before any button is
          // pressed.
          if(ctx.gType == Context.G_BALPOP1) {
              ctx.camMode = Context.CM_PLAYER;
              s = ctx.camMode8;
          }
         if(ctx.getGX().getGameMode() == 1)       
               s = ctx.camMode8;

         GUIStyle style = getCStyle(1);
         if (GUI.Button (new Rect (getX (0.15f), getY(0.3f), getX(0.3f), getY(0.1f)), s, style)) {
              if(ctx.getGX().getGameMode() == 0) 
                     ctx.camMode = Context.CM_NORMAL;
              if(ctx.getGX().getGameMode() == 1)       
                     ctx.camMode = Context.CM_PLAYER;
             menuState = Context.LEVEL_MENU;
          }
         // Boats and cars are offered OBJECT2 to OBJECT4, and every other type is offered TOP,
         // FRONT and OBJECT1.
         if((ctx.mType == Context.M_BOAT) || (ctx.mType == Context.M_CAR)) { 
               style = getCStyle(5);
              if (GUI.Button (new Rect (getX (0.55f), getY(0.3f), getX(0.3f), getY(0.1f)), ctx.camMode5, style)) {
                 ctx.camMode = Context.CM_OBJECT2;
                 menuState = Context.LEVEL_MENU;
              }
              style = getCStyle(6);
              if (GUI.Button (new Rect (getX (0.15f), getY(0.5f), getX(0.3f), getY(0.1f)), ctx.camMode6, style)) {
                 ctx.camMode = Context.CM_OBJECT3;
                 menuState = Context.LEVEL_MENU;
              }
              style = getCStyle(7);
              if (GUI.Button (new Rect (getX (0.55f), getY(0.5f), getX(0.3f), getY(0.1f)), ctx.camMode7, style)) {
                 ctx.camMode = Context.CM_OBJECT4;
                 menuState = Context.LEVEL_MENU;
              }
            }
            else {
               style = getCStyle(2);
               if (GUI.Button (new Rect (getX (0.55f), getY(0.3f), getX(0.3f), getY(0.1f)), ctx.camMode2, style)) {
                   ctx.camMode = Context.CM_TOP;
                   menuState = Context.LEVEL_MENU;
               }
               style = getCStyle(3);
               if (GUI.Button (new Rect (getX (0.15f), getY(0.5f), getX(0.3f), getY(0.1f)), ctx.camMode3, style)) {
                   ctx.camMode = Context.CM_FRONT;
                   menuState = Context.LEVEL_MENU;
               }
               style = getCStyle(4);
               if (GUI.Button (new Rect (getX (0.55f), getY(0.5f), getX(0.3f), getY(0.1f)), ctx.camMode4, style)) {
                   ctx.camMode = Context.CM_OBJECT1;
                   menuState = Context.LEVEL_MENU;
               }
            }
         string s1 = string.Empty;
         if(ctx.showCloseCam) s1 = "Close UP Camera ON";
         else                 s1 = "Close Up Camera OFF";
         // GUI.Toggle returns the new state, so the label built above shows the state from before
         // this pass's click and catches up on the next pass.
         ctx.showCloseCam = GUI.Toggle (new Rect (getX (0.4f), getY (0.92f), getX (0.3f), getY (0.1f)), ctx.showCloseCam, s1);


   }

   /// <summary>
   /// Compares camMode with the plain index passed in; callers pass 1 with the normal camera, 2
   /// with TOP, 3 with FRONT, 4 with OBJECT1, and 5 to 7 with OBJECT2 to OBJECT4.
   /// </summary>
   GUIStyle getCStyle(int i) {
       GUIStyle s = getStyle1(1); // white
       if(ctx.camMode == i) s = getStyle1(0); // yellow
       return s;
   }

   void OnGUI_Skill() {
         GUIStyle style = getSkillStyle(1);
         if(GUI.Button(new Rect(getX(0.35f), getY(0.2f), getX(0.3f), getY(0.1f)), ctx.sName1, style)) {
                    ctx.curSkill = 1;
                    menuState = Context.LEVEL_MENU;
         }
         style = getSkillStyle(2);
         if(GUI.Button(new Rect(getX(0.35f), getY(0.4f), getX(0.3f), getY(0.1f)), ctx.sName2, style)) {
                    ctx.curSkill = 2;
                    menuState = Context.LEVEL_MENU;
         }
         style = getSkillStyle(3);
         if(GUI.Button(new Rect(getX(0.35f), getY(0.6f), getX(0.3f), getY(0.1f)), ctx.sName3, style)) {
                 // The third rate is applied only in the paid version; otherwise the restricted
                 // screen opens and curSkill keeps its value.
                 if(ctx.version == Context.VER_PAID) {
                     ctx.curSkill = 3;
                     menuState = Context.LEVEL_MENU;
                }
                else {
                    menuState = Context.LEVEL_RESTRICTED;
                }
         }
   }

   GUIStyle getSkillStyle(int i) {
       GUIStyle s = getStyle1(1); // white
       if(ctx.curSkill == i) s = getStyle1(0); // yellow
       return s;
   }

   void OnGUI_Restricted() {
         string s = string.Empty;
         s = "Disabled in the free version. Tap to continue.";
         if(GUI.Button(new Rect(getX(0.25f), getY(0.2f), getX(0.5f), getY(0.1f)), s)) {
                    menuState = Context.LEVEL_MENU;
         }
         s = "Get EvneRo RC Flight Simulator for Android";
         if(GUI.Button(new Rect(getX(0.25f), getY(0.4f), getX(0.5f), getY(0.1f)), s)) {
                    // Both store buttons open a page and then quit the application straight away.
                    Application.OpenURL(ctx.evneroAndroidURL);
                    Application.Quit();
         }
         s = "Get EvneRo RC Flight Simulator for Windows";
         if(GUI.Button(new Rect(getX(0.25f), getY(0.6f), getX(0.5f), getY(0.1f)), s)) {
                    Application.OpenURL(ctx.addURL);
                    Application.Quit();
         }
   }
   
   /// <summary>
   /// Works on a copy of the skin's Button style, so recoloring here leaves other buttons alone. A
   /// value of 1 gives white, 0 gives yellow, and any other value keeps the skin's own colors. Only
   /// yellow also sets the pressed color.
   /// </summary>
   GUIStyle getStyle1(float f) { 
             GUIStyle st = GUI.skin.GetStyle("Button");
             GUIStyle reg_st = new GUIStyle(st); // white            
            if(f == 1) { // white
                   reg_st.normal.textColor = new Color(1, 1, 1, 1);
                   reg_st.hover.textColor = new Color(1, 1, 1, 1);
            }

            if(f == 0) {   // yellow
                 reg_st.normal.textColor = new Color(1, 1, 0, 1);
                 reg_st.hover.textColor  = new Color(1, 1, 0, 1);
                 reg_st.active.textColor = new Color(1, 1, 0, 1);
            } 
        return reg_st;
    }

    /// <summary>
    /// Highlights the committed wind, ctx.curWind, rather than the previewed selWind.
    /// </summary>
    GUIStyle getWStyle(int i) {
       GUIStyle s = getStyle1(1); // white
       if(ctx.curWind == i) s = getStyle1(0); // yellow
       return s;
   }

   void OnGUI_Weather() {
           float y = 0;          

           // Fifteen presets, indexes 0 to 14 of ctx.wName, sit in a four-column grid with columns
           // at 0.04, 0.28, 0.52 and 0.74, each 0.2 wide. Presets 9–12 are in the top row at 0.1,
           // 1–4 at 0.3, 5–8 at 0.5, and 0, 13 and 14 share the 0.8 row with Back.
           y = getY(0.3f);
           // A pick only sets selWind and opens the detail screen; curWind changes only through
           // that screen's Select button.
           if(GUI.Button(new Rect(getX(0.04f), y, getX(0.2f), getY(0.1f)), ctx.wName[1], getWStyle(1))) {
                    ctx.selWind = 1;
                    menuState = Context.LEVEL_WEATHER1;
           }
           if(GUI.Button(new Rect(getX(0.28f), y, getX(0.2f), getY(0.1f)), ctx.wName[2], getWStyle(2))) {
                    ctx.selWind = 2;
                    menuState = Context.LEVEL_WEATHER1;
           }
           if(GUI.Button(new Rect(getX(0.52f), y, getX(0.2f), getY(0.1f)), ctx.wName[3], getWStyle(3))) {
                    ctx.selWind = 3;
                    menuState = Context.LEVEL_WEATHER1;
           }
           if(GUI.Button(new Rect(getX(0.74f), y, getX(0.2f), getY(0.1f)), ctx.wName[4], getWStyle(4))) {
                    ctx.selWind = 4;
                    menuState = Context.LEVEL_WEATHER1;
           }
           y = getY(0.5f);
           if(GUI.Button(new Rect(getX(0.04f), y, getX(0.2f), getY(0.1f)), ctx.wName[5], getWStyle(5))) {
                    ctx.selWind = 5;
                    menuState = Context.LEVEL_WEATHER1;
           }
           if(GUI.Button(new Rect(getX(0.28f), y, getX(0.2f), getY(0.1f)), ctx.wName[6], getWStyle(6))) {
                    ctx.selWind = 6;
                    menuState = Context.LEVEL_WEATHER1;
           }
           if(GUI.Button(new Rect(getX(0.52f), y, getX(0.2f), getY(0.1f)), ctx.wName[7], getWStyle(7))) {
                    ctx.selWind = 7;
                    menuState = Context.LEVEL_WEATHER1;
           }
           if(GUI.Button(new Rect(getX(0.74f), y, getX(0.2f), getY(0.1f)), ctx.wName[8], getWStyle(8))) {
                    ctx.selWind = 8;
                    menuState = Context.LEVEL_WEATHER1;
           }  
           y = getY(0.1f);
           if(GUI.Button(new Rect(getX(0.04f), y, getX(0.2f), getY(0.1f)), ctx.wName[9], getWStyle(9))) {
                    ctx.selWind = 9;
                    menuState = Context.LEVEL_WEATHER1;
           }
           if(GUI.Button(new Rect(getX(0.28f), y, getX(0.2f), getY(0.1f)), ctx.wName[10], getWStyle(10))) {
                    ctx.selWind = 10;
                    menuState = Context.LEVEL_WEATHER1;
           }
           if(GUI.Button(new Rect(getX(0.52f), y, getX(0.2f), getY(0.1f)), ctx.wName[11], getWStyle(11))) {
                    ctx.selWind = 11;
                    menuState = Context.LEVEL_WEATHER1;
           }
           if(GUI.Button(new Rect(getX(0.74f), y, getX(0.2f), getY(0.1f)), ctx.wName[12], getWStyle(12))) {
                    ctx.selWind = 12;
                    menuState = Context.LEVEL_WEATHER1;
           }  
           string s1 = string.Empty;
           if(ctx.showWindsock) s1 = "Show Windsock ON";
           else                 s1 = "Show Windsock Off";
           ctx.showWindsock = GUI.Toggle (new Rect (getX (0.04f), getY (0.68f), getX (0.3f), getY (0.1f)), ctx.showWindsock, s1);

           y = getY(0.8f);
           if(GUI.Button(new Rect(getX(0.04f), y, getX(0.2f), getY(0.1f)), ctx.wName[0], getWStyle(0))) {
                    ctx.selWind = 0;
                    menuState = Context.LEVEL_WEATHER1;
                    // Picking preset 0 when it is already the current wind skips the detail
                    // screen.
                    if(ctx.curWind == 0)
                        menuState = Context.LEVEL_MENU;
           } 
           if(GUI.Button(new Rect(getX(0.28f), y, getX(0.2f), getY(0.1f)), ctx.wName[13], getWStyle(13))) {
                    ctx.selWind = 13;
                    menuState = Context.LEVEL_WEATHER1;
           }   
           if(GUI.Button(new Rect(getX(0.52f), y, getX(0.2f), getY(0.1f)), ctx.wName[14], getWStyle(14))) {
                    ctx.selWind = 14;
                    menuState = Context.LEVEL_WEATHER1;
           }
           if(GUI.Button(new Rect(getX(0.74f), y, getX(0.2f), getY(0.1f)), "Back")) {
                    // Back resets selWind so that the check below loads nothing.
                    ctx.selWind = ctx.curWind;
                   menuState = Context.LEVEL_MENU;
           }
           // Runs in the same pass as a click, so a new pick starts loading before OnGUI_Weather1
           // first draws.
           if(ctx.selWind != ctx.curWind) {
                   ctx.loadWind(ctx.selWind);
           }
   }

   void OnGUI_Weather1 () {
          // Nothing is drawn, Cancel and Select included, while there is no wind or its loadFlag
          // is 1.
          if(ctx.wind == null) return;
          if(ctx.wind.loadFlag == 1) return;

            GUI.matrix = Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity, new Vector3 (Screen.width / Context.getDesignWidth (),
            Screen.height / Context.getDesignHeight (), 1));
            ctx = Context.getContext();
            GUIStyle st = getLabelStyle();
            // The alignment is set on the copy returned by getLabelStyle, so the skin's Label
            // style is left alone.
            st.alignment = TextAnchor.UpperCenter;

            if(ctx.wind.ws != null) {
                string s = string.Empty;
                // Each description line gets a trailing newline, and the block is appended
                // directly after the name with nothing in between.
                for(int i = 0; i < ctx.wind.ws.description.Length; i++) {
                    s = s + ctx.wind.ws.description[i] + "\n";
                }
                // Without winDef there are no sliders and the text sits lower, at 0.4 of the
                // height; with winDef the text moves to the top to make room.
                if(ctx.wind.ws.winDef == null) {
                    GUI.Label(new Rect(getX(0.1f), getY(0.4f), getX(0.8f), getY(0.4f)), ctx.wind.ws.name + s, st);
                }
                else {
                    GUI.Label(new Rect(getX(0.1f), getY(0.05f), getX(0.8f), getY(0.4f)), ctx.wind.ws.name + s, st);
                    float y = getY(0.4f);
                    // dy is one percent of the design height, and the labels below are placed at
                    // multiples of it around the strength slider at y.
                    float dy = getY(0.01f);
                    GUI.Label(new Rect(getX(0.35f), y-6*dy, getX(0.3f), getY(0.1f)), "Strenght: " + (int)strength+ "%", st);
                    strength = GUI.HorizontalSlider(new Rect(getX(0.1f), y, getX(0.8f), getY(0.1f)), strength, 0, 200);                   
                    GUI.Label(new Rect(getX(0.06f), y+2*dy, getX(0.1f), getY(0.1f)), "0%", st);
                    GUI.Label(new Rect(getX(0.45f), y+2*dy, getX(0.1f), getY(0.1f)), "100%", st);
                    GUI.Label(new Rect(getX(0.85f), y+2*dy, getX(0.1f), getY(0.1f)), "200%", st);
                    GUI.Label(new Rect(getX(0.30f), y+14*dy, getX(0.3f), getY(0.1f)), "Direction: " + (int)dir + " degree", st);
                    GUI.Label(new Rect(getX(0.06f), y+14*dy, getX(0.1f), getY(0.1f)), "-180 deg", st);
                    GUI.Label(new Rect(getX(0.85f), y+14*dy, getX(0.1f), getY(0.1f)), "180 deg", st);
                    
                    // On the labels beneath, -180 and 180 both read South and the middle reads
                    // North, with West and East marked between them.
                    dir = GUI.HorizontalSlider(new Rect(getX(0.1f), y+20*dy, getX(0.8f), getY(0.1f)), dir, -180, 180);
                    GUI.Label(new Rect(getX(0.06f), y+22*dy, getX(0.1f), getY(0.1f)), "South", st);
                    GUI.Label(new Rect(getX(0.2f), y+22*dy, getX(0.1f), getY(0.1f)), "West", st);
                    GUI.Label(new Rect(getX(0.45f), y+22*dy, getX(0.1f), getY(0.1f)), "North", st);
                    GUI.Label(new Rect(getX(0.6f), y+22*dy, getX(0.1f), getY(0.1f)), "East", st);
                    GUI.Label(new Rect(getX(0.85f), y+22*dy, getX(0.1f), getY(0.1f)), "South", st);
                }
            }
            // Written on every pass, even when ws is null, so slider changes reach the context
            // while the user drags; for example, a strength of 150 gives a windCoef of 1.5.
            ctx.windDir = dir;
            ctx.windCoef = strength/100;

            if(GUI.Button(new Rect(getX(0.14f), getY(0.8f), getX(0.2f), getY(0.1f)), "Cancel")) {
                 // Cancel reloads the committed wind, which undoes the preview load started in
                 // OnGUI_Weather.
                 ctx.loadWind(ctx.curWind);
                 ctx.selWind = ctx.curWind;
                 menuState = Context.LEVEL_MENU;
            }
            if(GUI.Button(new Rect(getX(0.64f), getY(0.8f), getX(0.2f), getY(0.1f)), "Select")) {
                 // Select commits the choice: curWind takes the previewed index, and that wind is
                 // loaded again under it.
                 ctx.curWind = ctx.selWind;
                 ctx.loadWind(ctx.curWind);
                 menuState = Context.LEVEL_MENU;
            }
      }

   void OnGUI_LandObjects() {
          // Object set 0 is free. Sets 1 and 2 need the paid version; otherwise the restricted
          // screen opens and curLandobject is left unchanged.
          if(GUI.Button(new Rect(getX(0.35f), getY(0.2f), getX(0.3f), getY(0.1f)), ctx.oName1)) {
              ctx.curLandobject = 0;
              menuState = Context.LEVEL_MENU;
          }
          if(GUI.Button(new Rect(getX(0.35f), getY(0.4f), getX(0.3f), getY(0.1f)), ctx.oName2)) {
                 if(ctx.version == Context.VER_PAID) {
                     ctx.curLandobject = 1;
                     menuState = Context.LEVEL_MENU;
                 }
                 else {
                    menuState = Context.LEVEL_RESTRICTED;
                }
          }
          if(GUI.Button(new Rect(getX(0.35f), getY(0.6f), getX(0.3f), getY(0.1f)), ctx.oName3)) {
                 if(ctx.version == Context.VER_PAID) {
                     ctx.curLandobject = 2;
                     menuState = Context.LEVEL_MENU;
                 }
                else {
                    menuState = Context.LEVEL_RESTRICTED;
                }
        }
           string s1 = string.Empty;
           if(ctx.crashTest) s1 = "Blades Crash Test On";
           else                 s1 = "Blades CrashTest Off";
           // Same toggle pattern as the camera screen: the label reflects the state from before
           // this pass's click.
           ctx.crashTest = GUI.Toggle (new Rect (getX (0.42f), getY (0.9f), getX (0.3f), getY (0.1f)), ctx.crashTest, s1);
     }

 
       void OnGUI_ExitOld() {
            GUI.matrix = Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity, new Vector3 (Screen.width / Context.getDesignWidth (),
            Screen.height / Context.getDesignHeight (), 1));
            ctx = Context.getContext();
            if(GUI.Button(new Rect(getX(0.2f), getY(0.2f), getX(0.6f), getY(0.6f)),ctx.addText)) {
              Application.OpenURL(ctx.addURL); 
              Debug.Log("add url " + ctx.addURL);
              exitFlag = true;
            }
            if(GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Back")) {
               if(ctx.version != Context.VER_PAID)
                      Application.OpenURL(ctx.evneroAndroidURL);
                menuState = Context.LEVEL_MENU;
            }
      }

     void OnGUI_Exit() {
            GUI.matrix = Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity, new Vector3 (Screen.width / Context.getDesignWidth (),
          Screen.height / Context.getDesignHeight (), 1));
          ctx = Context.getContext();
           string s = "Tap here for our products:\n\nAbsolute RC Line of RC Simulators\n\nWind or rain outside, start flying now!";
           if(GUI.Button(new Rect(getX(0.2f), getY(0.2f), getX(0.6f), getY(0.4f)),s)) {
              Application.OpenURL("http://rcsims.example"); 
            }
          // Back leads to the purchase scene when the context's modelType is APP_BOATS1, and to
          // the main menu otherwise.
          if(GUI.Button(new Rect(getX(0.2f), getY(0.7f), getX(0.2f), getY(0.1f)), "Back")) {
             if(ctx.modelType == Context.APP_BOATS1)
                  Application.LoadLevel(Context.LEVEL_PURCHASE);
             else
                    menuState = Context.LEVEL_MENU;
          }
          // Exit only sets exitFlag; Update performs the quit on its next call.
          if(GUI.Button(new Rect(getX(0.6f), getY(0.7f), getX(0.2f), getY(0.1f)), "Exit")) {
              exitFlag = true;
          }
      }

   /// <summary>
   /// Returns a copy of the skin's Label style with white text, so callers can change its alignment
   /// without affecting other labels.
   /// </summary>
   GUIStyle getLabelStyle() {
              GUIStyle st = GUI.skin.GetStyle("Label");
              GUIStyle reg_st = new GUIStyle(st); // white
            reg_st.normal.textColor = new Color(1, 1, 1, 1);
            reg_st.hover.textColor = new Color(1, 1, 1, 1);
            return reg_st;
    }
    GUIStyle getLabelStyle1() {
              GUIStyle st = GUI.skin.GetStyle("Label");
              GUIStyle reg_st = new GUIStyle(st);
            reg_st.normal.textColor = new Color(1, 1, 0, 1);
            reg_st.hover.textColor = new Color(1, 1, 0, 1);
            return reg_st;
    }
    
    /// <summary>
    /// Clamps the fraction to the range 0 to 1 and scales it by the design width. With a design
    /// width of 1000, getX(0.3f) is 300 and getX(1.4f) is 1000. The result is in design units,
    /// which GUI.matrix turns into pixels.
    /// </summary>
    float getX (float f){
        if (f < 0)
            f = 0;
        if (f > 1)
            f = 1;
        return Context.getDesignWidth () * f;
    }

    /// <summary>
    /// Same clamping as getX, applied to the design height; with a height of 600, getY(0.85f) is
    /// 510 and getY(-0.2f) is 0.
    /// </summary>
    float getY(float f) {
        if (f < 0)
            f = 0;
        if (f > 1)
            f = 1;
        return Context.getDesignHeight () * f;
    }



}
