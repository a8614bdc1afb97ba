/*
 * Runs the in-game HUD for a play scene: Start resets the lake level and creates the model and
 * landscape, Update advances timers and crash handling, and OnGUI draws whichever overlay fits the
 * current game type. Shared fields carry state between the per-frame Update and the OnGUI passes.
 * The most important is start, the phase of a timed target run: 0 not begun, 5 counting down, 1
 * running, 2 finished. Buttons change scenes through Application.LoadLevel, and they hand
 * selection data to the purchase screen by setting PurchaseMenu static fields first. Crash
 * handling swaps in a crashed model and freezes time after a few seconds.
 */
using UnityEngine;

/// <summary>
/// One instance per play scene, so every non-static field here starts again from its initializer
/// each time the scene is loaded.
/// </summary>
public class LevelMenu : MonoBehaviour {
	
    /// <summary>
    /// Fetched again at the top of each Update; OnGUI draws nothing while it is still null.
    /// </summary>
    private Context ctx;
	
	private Quaternion rot;
	private Vector3 pos;
	private bool stickMoved;
	/// <summary>
	/// Seconds accumulated in Update; it is zeroed when a countdown begins, so it measures the time
	/// since then.
	/// </summary>
	private float time1;
	
    private ScreenShot pic = new ScreenShot();
    /// <summary>
    /// Copied from ctx.gType every Update and used by OnGUI to pick which overlay to draw.
    /// </summary>
    private float gameType = Context.G_DEFAULT;
    /// <summary>
    /// 1 shows the two large control-hint panes in OnGUI_Default; any code path that sets it to 0
    /// hides them for the rest of this instance's life.
    /// </summary>
    private float showHints = 1.0f;
    /// <summary>
    /// Camera cycle index kept in the range 1 to 4, each value mapped to one Context camera mode.
    /// </summary>
    private float cam = 1.0f;
    /// <summary>
    /// -1 means no crash has been seen; handleModelCrash sets it to 0 and then adds frame time, and
    /// the crash menu appears once it passes 2.
    /// </summary>
    private float crashTime = -1.0f;

    /// <summary>
    /// Static, so the best lap survives scene reloads within one run; 999 marks that no lap has
    /// been recorded yet.
    /// </summary>
    private static float bestTime = 999;
    private WorldControl wc;
    private int i;
    /// <summary>
    /// Set to 1 by the Ctrl button so that OnGUI_Default draws the skill picker in place of its
    /// usual buttons.
    /// </summary>
    private float skill;
    private float cmode;
    
    /// <summary>
    /// Targets remaining are computed as balTot minus balPop; a run ends when that difference
    /// reaches zero or below.
    /// </summary>
    private int balPop;
    private int balTot;
    private int timeSec;
    private float timeSecF;
    private float lapTime;
    /// <summary>
    /// Run phase: 0 not begun, 5 counting down, 1 running, 2 finished.
    /// </summary>
    private float start;
    private int sectorInd;
    /// <summary>
    /// 0 or 1, mirroring the joystick or tilt control source that the Ctrl buttons toggle between.
    /// </summary>
    private float ctrlMode;

    // Use this for initialization
    void Start () {
        // Puts the target run back at phase 0, so the first OnGUI pass of a timed game type starts
        // the countdown.
        start = 0;
        ctx = Context.getContext();

        if (ctx == null)
        {
            return;
        }
        //Force re-init of lake
        ctx.lakeLevel = ctx.lakeLevelStart;
        // The model and landscape are created only after the lake level has been reset, so they
        // are built against the starting level.
        ctx.instantiateModel();
        ctx.instantiateLandscape();

        timeSecF = 0;
		time1=0;
		// the stick or tilt toggle goes on from the control source kept across reloads
		ctrlMode = ctx.getGX().getControlSource() == 2 ? 1 : 0;
		
		// A fixed mid-grey ambient light is set for every play scene.
		RenderSettings.ambientLight = new Color(.5f,.5f,.5f);
		
    }
    
    // Update is called once per frame
    void Update () {
        // Refreshed each frame so the rest of Update never works on a null context; the controller
        // must also exist before anything below runs.
        ctx = Context.getContext();

        if (ctx == null)
        {
            return;
        }

        if (ctx.ctl == null)
        {
            return;
        }

        // Looked up lazily, because the world control may not exist yet on the first frames.
        if (wc == null)
        {
            wc = ctx.getGX().getWorldControl();
        }
		
		time1 = time1 + Time.deltaTime;
		// Crash handling runs before input, so the crash timer also advances on a frame where
		// Escape changes scene.
		handleModelCrash();
		
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape leads to the purchase screen in the boats app and to the main menu in every
            // other app.
            if (ctx.modelType == Context.APP_BOATS1)
            {
                Application.LoadLevel(Context.LEVEL_PURCHASE);
            }
            else
            {
                Application.LoadLevel(Context.LEVEL_MENU);
            }
        }

        gameType = ctx.gType;

        //Popping Balls FlatLand1
        if (gameType == Context.G_BALPOP1)
        {
            // The balloon timer runs only while the run is live and targets remain, so it stops at
            // the exact frame the last one is popped.
            if (start == 1 && (balTot - balPop) > 0)
            {
                timeSecF = timeSecF + Time.deltaTime;
            }

            // Example: with balTot 5 and balPop 5 the difference is 0, so the phase moves to 2 and
            // lapTime holds the elapsed seconds; bestTime changes only if this lap is lower.
            if (start == 1 && (balTot - balPop) <= 0)
            {
                start = 2;
                lapTime = timeSecF;
                if (lapTime < bestTime)
                {
                    bestTime = lapTime;
                }
            }
        }

        //Popping Balls Sector
        if (gameType == Context.G_BALPOP2)
        {

            if (wc == null)
            {
                return;
            }

            // The timer runs in every phase here, including the countdown, but the move to phase 1
            // resets it to zero, so the reported time counts only from the start.
            timeSecF = timeSecF + Time.deltaTime;
            if (start == 1 && (balTot - balPop) <= 0)
            {
                // Clearing a sector alone does not end the run; the phase only moves to 2 when the
                // level reports itself completed.
                wc.curLevel.curSector.sectorCompleted = true;
                if(wc.curLevel.levelCompleted)
                {
                    start = 2;
                    lapTime = timeSecF;
					if(lapTime < bestTime)
                {
					bestTime = lapTime;
                }
            }
        }
        }
        timeSec = (int)(timeSecF);
        

    }

    void OnGUI () {
        if (ctx == null)
        {
            return;
        }
        // GUI is laid out in a fixed design resolution, and this matrix scales it to the real
        // screen, so getX and getY return design-space values.
        GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity,
              new Vector3(Screen.width / Context.getDesignWidth(), Screen.height / Context.getDesignHeight(), 1));
        ctx.setGUIStyle();

        if (gameType == Context.G_DEFAULT)
        {
            OnGUI_Default();
            return;
        }

        // Sector target runs draw their overlay only for boats; other model types get the plain
        // HUD.
        if (ctx.mType != Context.M_BOAT && gameType == Context.G_BALPOP2)
        {
            OnGUI_Default();
            return;
        }


        // Game types that match none of these branches draw nothing at all in this pass.
        if (gameType == Context.G_BALPOP1)
        {
            OnGUI_Balpop1();
            return;
        }

        if (gameType == Context.G_BALPOP2)
        {
            OnGUI_Balpop2();
            return;
        }
    }

    /// <summary>
    /// Each call raises the total by one; resetBaloons must clear both counters before a new set is
    /// registered, or old targets count toward the remaining number.
    /// </summary>
    public void addBaloon(int i)
    {
        balTot = balTot + 1;
    }
    public void popBaloon(int i)
    {
        balPop = balPop + 1;
    }
    public void resetBaloons()
    {
        balPop = 0;
        balTot = 0;
    }

    /// <summary>
    /// Drives the balloon run through its phases and then draws the default HUD over it; hints are
    /// turned off for the whole run.
    /// </summary>
    void OnGUI_Balpop1()
    {
        showHints = 0;

        if (start == 0)
        {
            // LockThrottle is called with (-1, 1) when the countdown begins and with (-.5, 0) when
            // the run starts, so the two calls bracket the countdown.
            ctx.ctl.LockThrottle(-1f, 1f);
            time1 = 0f;
            start = 5;
        }

        if (start == 5)
        {
            GUI.Button(new Rect(getX(0.20f),getY(0.00f),getX(0.60f),getY(0.1f)),"Pop all balloons for the fastest time");
            // The label shows whole seconds left: with time1 at 1.4 it reads "Start: 2". Pressing
            // the button starts the run early.
            if (GUI.Button(new Rect(getX(0.40f), getY(0.9f), getX(0.20f), getY(0.1f)), "Start: " + (3 - (int)time1)))
            {
                start = 1;
                timeSecF = 0;
                ctx.ctl.LockThrottle(-.5f,0f);
            }
            // If the button is not pressed, the run starts by itself once three seconds have
            // passed since the countdown began.
            if (time1 > 3)
            {
                start = 1;
                timeSecF = 0;
                ctx.ctl.LockThrottle(-.5f,0f);
            }
        }

        if (start == 2)
        {
            string bestStr = string.Empty;
            // The 999 sentinel suppresses the best-time text until a lap has been recorded.
            if (bestTime != 999)
            {
                bestStr = " Best time=" + bestTime.ToString("0.00");
            }
            if (GUI.Button(new Rect(getX(0.35f), getY(0f), getX(0.40f), getY(0.1f)), "Your time=" + lapTime.ToString("0.00") + bestStr))
            {
                // Pressing the result button reloads the play scene, which starts a new run at
                // phase 0.
                Application.LoadLevel(Context.LEVEL_PLAY);
            }
        }

        if (start == 1)
            GUI.Button(new Rect(getX(0.30f),getY(0.00f),getX(0.40f),getY(0.1f)), " Balloons=" + (balTot - balPop) + " Seconds=" + timeSecF.ToString("0.00"));

        OnGUI_Default();

    }

    /// <summary>
    /// Same phase flow as OnGUI_Balpop1, but for sector targets, and it needs the world control for
    /// the sector and level data it shows.
    /// </summary>
    void OnGUI_Balpop2()
    {
        if (wc == null)
        {
            wc = ctx.getGX().getWorldControl();
        }
        if (wc == null)
        {
            return;
        }

        showHints = 0;

        if (start == 0)
        {
            ctx.ctl.LockThrottle(-1f, 1f);
            time1 = 0f;
            start = 5;
        }

        if (start == 5)
        {
            if (GUI.Button(new Rect(getX(0.30f), getY(0.01f), getX(0.40f), getY(0.1f)), "Hit all targets to finish the sector"))
            {
                // Pressing the banner during the countdown moves the current landscape's index
                // forward by one and reloads the play scene, so play skips to the next entry.
                ctx.landItems[ctx.curLandscape].curInd++;
                Application.LoadLevel(Context.LEVEL_PLAY);
            }
            if (GUI.Button(new Rect(getX(0.40f), getY(0.9f), getX(0.20f), getY(0.1f)), "Start: " + (3 - (int)time1)))
            {
                start = 1;
                timeSecF = 0;
                ctx.ctl.LockThrottle(-.5f, 0f);
            }
            if (time1 > 3)
            {
                start = 1;
                timeSecF = 0;
                ctx.ctl.LockThrottle(-.5f, 0f);
            }
        }

        if (start == 2)
        {
            string bestStr = string.Empty;
            if (bestTime != 999)
            {
				bestStr = " Best time=" + bestTime.ToString("0.00");
            }
            if (GUI.Button(new Rect(getX(0.20f), getY(0.3f), getX(0.60f), getY(0.1f)), "Level" + wc.curLevel.level +
					" Completed. Time=" + lapTime.ToString("0.00") + bestStr))
            {
                // On completion the result button leads to the purchase screen, not back into
                // play.
                Application.LoadLevel(Context.LEVEL_PURCHASE);
            }
        }

        if (start == 1)
        {
            // The sector index is read again on every GUI pass so the banner follows the player as
            // the sector changes.
            sectorInd = ctx.getGX().getWorldControl().getSectorInd();

            GUI.Button(new Rect(getX(0.30f), getY(0.01f), getX(0.40f), getY(0.1f)), "Sector" + sectorInd + " Targets: " + (balTot - balPop) + " Time=" + timeSecF.ToString("0.00"));

        }

        OnGUI_Default();
    }
	
    /// <summary>
    /// Draws the shared HUD. In the boats app in game mode 1 it shows track, model, camera, reset
    /// and control buttons; otherwise it shows crash, menu, run-time and boat controls. Wind,
    /// speed, FPS and the hint panes are added after either layout.
    /// </summary>
    void OnGUI_Default()
    {
        string l1, l2;
        l1 = "Menu"; l2 = "Model";

        if (ctx.modelType == Context.APP_BOATS1 && ctx.getGX().getGameMode()==1)
        {
            // While a submenu is open, it replaces the whole HUD, including the wind, speed and
            // FPS labels and the hints, until a choice resets the flag.
            if (skill == 1)
            {
                OnGUI_Skill(); return;
            }
            if (cmode == 1)
            {
                OnGUI_CMode(); return;
            }

            l1 = "Level" + ctx.landItems[ctx.curLandscape].level; l2 = "Model" + ctx.modelItems[ctx.curModel].level;
            l1 = "Track" + ctx.landItems[ctx.curLandscape].level;

            if (GUI.Button(new Rect(getX(0.00f), getY(0.01f), getX(0.10f), getY(0.05f)), l1))
            {
                // The purchase scene reads these statics to know which list and index to open, so
                // they must be set before LoadLevel.
                PurchaseMenu.gInd = ctx.curLandscape; PurchaseMenu.gItems = ctx.landItems; PurchaseMenu.type = Context.CONTENT_TYPE_LAND; 
                Application.LoadLevel(Context.LEVEL_PURCHASE);
            }
            if (GUI.Button(new Rect(getX(0.00f), getY(0.10f), getX(0.10f), getY(0.05f)), l2))
            {
                PurchaseMenu.gInd = ctx.curModel; PurchaseMenu.gItems = ctx.modelItems; PurchaseMenu.type = Context.CONTENT_TYPE_MODEL;
                Application.LoadLevel(Context.LEVEL_PURCHASE);
            }
            if (GUI.Button(new Rect(getX(0.00f), getY(0.20f), getX(0.10f), getY(0.05f)), "Cam " + cam))
            {
                // Wraps after 4: pressing at cam 4 gives 5, which resets to 1 and selects
                // CM_PLAYER.
                cam = cam + 1;
                if (cam > 4)
                {
                    cam = 1;
                }
                if (cam == 1)
                {
                    ctx.camMode = Context.CM_PLAYER;
                }
                if (cam == 2)
                {
                    ctx.camMode = Context.CM_OBJECT2;
                }
                if (cam == 3)
                {
                    ctx.camMode = Context.CM_OBJECT3;
                }
                if (cam == 4)
                {
                    ctx.camMode = Context.CM_OBJECT4;
                }
            }
            if (GUI.Button(new Rect(getX(0.9f),getY(0.01f),getX(0.10f),getY(0.05f)), "Reset"))
            {
                Application.LoadLevel(Context.LEVEL_PLAY);
            }
            
            if (GUI.Button(new Rect(getX(0.9f),getY(0.10f),getX(0.10f),getY(0.05f)), "Ctrl " + ctx.curSkill))
            {
                skill = 1;
            }

			string ctl="Ctl";
            if (ctx.getGX() != null)
            {
                if (ctx.getGX().getControlSource() == 0)
                    ctl = "Jstk";
                if (ctx.getGX().getControlSource() == 2)
                    ctl = "Tilt";

                if (GUI.Button(new Rect(getX(0.9f), getY(0.2f), getX(0.10f), getY(0.05f)), ctl))
                {
                    // Example: with the tilt source active ctrlMode is 1; a press makes it 2,
                    // which wraps to 0 and selects source 0.
                    ctrlMode++;
                    if (ctrlMode > 1)
                    {
                        ctrlMode = 0;
                    }
                    if (ctrlMode == 0)
                    {
                        ctx.getGX().setControlSource(0);
                    }
                    if (ctrlMode == 1)
                    {
                        ctx.getGX().setControlSource(2);
                    }
                }
            }
			
        }
        else
        {
            // After a crash the menu appears once crashTime passes 2 seconds and stays up, because
            // the time freeze stops crashTime near 3.
            if (crashTime > 2)
            {
                GUI.Label(new Rect(getX(0.40f), getY(0.6f), getX(0.20f), getY(0.1f)), "Crash!!!");
                if (GUI.Button(new Rect(getX(0.2f), getY(0.7f), getX(0.22f), getY(0.1f)), "Try another model"))
                {
                    PurchaseMenu.gInd = ctx.curModel; PurchaseMenu.gItems = ctx.modelItems; PurchaseMenu.type = Context.CONTENT_TYPE_MODEL;
                    // Passes the crashed model's type so the purchase screen can open on models of
                    // the same type.
                    PurchaseMenu.modelTypeStart = ctx.getModelGameItem(ctx.curModel).mType;
                    Application.LoadLevel(Context.LEVEL_PURCHASE);
                }
                if (GUI.Button(new Rect(getX(0.58f), getY(0.7f), getX(0.22f), getY(0.1f)), "Try another field"))
                {
                    PurchaseMenu.gInd = ctx.curLandscape; PurchaseMenu.gItems = ctx.landItems; PurchaseMenu.type = Context.CONTENT_TYPE_LAND;
                    GameItem land = ctx.getLandGameItem(ctx.curLandscape);
                    // The checks run in order and later matches override earlier ones. A car field
                    // with boatFlag 0 first gets the land type and then ends as the rally type. A
                    // heli-only field ends as the air type.
                    if (land.landBoatFlag == 0f)
                    {
                        PurchaseMenu.landTypeStart = Context.APP_SAILING_TYPE_LAND;
                    }
                    if (land.landHeliFlag == 1f && land.landPlaneFlag == 0f && land.landBoatFlag == 0f && land.landCarFlag == 0f)
                    {
                        PurchaseMenu.landTypeStart = Context.APP_SAILING_TYPE_AIR;
                    }
                    if (land.landBoatFlag == 1f)
                    {
                        PurchaseMenu.landTypeStart = Context.APP_SAILING_TYPE_WATER;
                    }
                    if (land.landCarFlag == 1f)
                    {
                        PurchaseMenu.landTypeStart = Context.APP_SAILING_TYPE_RALL;
                    }
                    Application.LoadLevel(Context.LEVEL_PURCHASE);
                }
                if (GUI.Button(new Rect(getX(0.45f), getY(0.7f), getX(0.1f), getY(0.1f)), "Reset"))
                {
                    Application.LoadLevel(Context.LEVEL_PLAY);
                }

            }
            else
            {
                // Models with a loadMethod above 0 also get throttle-hold and idle-up toggles; the
                // rest get only Menu and Reset.
                if (ctx.getModelGameItem(ctx.curModel).loadMethod > 0)
                {
                    if (GUI.Button(new Rect(getX(0.01f), getY(0.01f), getX(0.10f), getY(0.10f)), "Menu"))
                    {
                        // The control source is put back to 0 before leaving for the menu.
                        ctx.getGX().setControlSource(0);
                        Application.LoadLevel(Context.LEVEL_MENU);
                    }

                    if (GUI.Button(new Rect(getX(0.01f), getY(0.12f), getX(0.10f), getY(0.10f)), "Reset"))
                    {
                        Application.LoadLevel(Context.LEVEL_PLAY);
                    }
                    string holdText = "Gear", idleText="Flaps";
					if(ctx.model != null)
					{
                    	ModelControl mc1 = ctx.model.GetComponent<ModelControl>();
						if(mc1 != null)
						{
							// A ModelControl of modelType 0 relabels the two toggles as ThrHld and
							// IdlUp; otherwise they read Gear and Flaps, and both toggle the same
							// context fields.
							if(mc1.modelType == 0)
							{
								holdText = "ThrHld"; idleText = "IdlUp";
							}
						}
					}
					if(ctx.throttleHold == 1)
						holdText += " On";
					else
						holdText += " Off";
					
                    if (ctx.idleUp == 1)
                    {
                        idleText += " On";
                    }
                    else
                    {
                        idleText += " Off";
                    }
					
                    if (GUI.Button(new Rect(getX(0.86f), getY(0.01f), getX(0.13f), getY(0.1f)), holdText))
                    {
                        // Each press flips the flag between 0 and 1, and the label shows the state
                        // for the next pass.
                        if (ctx.throttleHold == 0)
                        {
                            ctx.throttleHold = 1;
                        }
                        else
                        {
                            ctx.throttleHold = 0;
                        }
                    }

                    if (GUI.Button(new Rect(getX(0.86f), getY(0.12f), getX(0.13f), getY(0.1f)), idleText))
                    {
                        if (ctx.idleUp == 0)
                        {
                            ctx.idleUp = 1;
                        }
                        else
                        {
                            ctx.idleUp = 0;
                        }
                    }
                }
                else
                {
                    if (GUI.Button(new Rect(getX(0.01f), getY(0.01f), getX(0.10f), getY(0.10f)), "Menu"))
                    {
                        ctx.getGX().setControlSource(0);
                        Application.LoadLevel(Context.LEVEL_MENU);
                    }

                    if (GUI.Button(new Rect(getX(0.01f), getY(0.12f), getX(0.10f), getY(0.10f)), "Reset"))
                    {
                        Application.LoadLevel(Context.LEVEL_PLAY);
                    }
                }
            }
            // Under this pay option, play time is metered: time left is shown while it is positive
            // and below the renewal amount, and a charging wait starts once it runs out.
            if (ctx.payOption1 == 1)
            {
                if (ctx.getRunTimeTS().TotalSeconds > 0)
                {
                    if (ctx.getRunTimeTS().TotalSeconds < ctx.iRenewalRunTime)
                    {
                        GUI.Label(new Rect(getX(0.40f), getY(0.01f), getX(0.30f), getY(0.1f)), "Time Left " +
                                    ctx.getRunTimeTS().ToString());
                    }
                }
                if (ctx.getRunTimeTS().TotalSeconds <= 0)
                {
                    // -999 marks that no wait is in progress, so the first pass after run time
                    // ends starts the wait at iWaitRenewalTime.
                    if (ctx.getWaitTime() == -999)
                    {
                        ctx.setWaitTime(ctx.iWaitRenewalTime);
                    }
                    else
                    {
                        if (ctx.getWaitTime() <= 0)
                        {
                            // When the wait ends, the sentinel is restored, run time is refilled
                            // and crashFlag cleared before the scene reloads, so the next session
                            // starts clean.
                            ctx.setWaitTime(-999);
                            ctx.setRunTime(ctx.iRenewalRunTime);
                            ctx.crashFlag = 0;
                            Application.LoadLevel(Context.LEVEL_PLAY);
                        }
                        else
                        {
                            // crashFlag 2 is the value handleModelCrash leaves after it has dealt
                            // with a crash, so that method does not act on it while charging.
                            ctx.crashFlag = 2;
                            showHints = 0;
                            GUI.Button(new Rect(getX(0.30f), getY(0.15f), getX(0.40f), getY(0.25f)), 
                                "Model batteries discharged.\nCharging now.........\nCharge Time Left: " + ctx.getWaitTimeTS().ToString());
                            if (GUI.Button(new Rect(getX(0.30f), getY(0.45f), getX(0.40f), getY(0.15f)), "Get 1 hour run time"))
                            {
                                ctx.purchaseSpecialItem(ctx.oneHourTime);
                                Application.LoadLevel(Context.LEVEL_MENU);
                            }
                            if (GUI.Button(new Rect(getX(0.30f), getY(0.65f), getX(0.40f), getY(0.15f)), "Get unlimited run time"))
                            {
                                ctx.purchaseSpecialItem(ctx.unlimitedTime);
                                Application.LoadLevel(Context.LEVEL_MENU);
                            }

                        }
                    }
                }
            }
            // Boat models in game mode 1 outside the boats app get the same control and camera
            // cycling as the boats layout, drawn at the top right.
            if (ctx.getGX() != null && ctx.getGX().getGameMode() == 1 &&
                ctx.getModelGameItem(ctx.curModel).mType == Context.M_BOAT)
            {
                string ctl="Ctl";
                if (ctx.getGX().getControlSource() == 0)
                    ctl = "Jstk";
                if (ctx.getGX().getControlSource() == 2)
                    ctl = "Tilt";

                if (GUI.Button(new Rect(getX(0.87f), getY(0.01f), getX(0.10f), getY(0.10f)), ctl))
                {
                    ctrlMode++;
                    if (ctrlMode > 1)
                    {
                        ctrlMode = 0;
                    }
                    if (ctrlMode == 0)
                    {
                        ctx.getGX().setControlSource(0);
                    }
                    if (ctrlMode == 1)
                    {
                        ctx.getGX().setControlSource(2);
                    }
                }

                if (GUI.Button(new Rect(getX(0.87f), getY(0.12f), getX(0.10f), getY(0.10f)), "Cam " + cam))
                {
                    cam = cam + 1;
                    if (cam > 4)
                    {
                        cam = 1;
                    }
                    if (cam == 1)
                    {
                        ctx.camMode = Context.CM_PLAYER;
                    }
                    if (cam == 2)
                    {
                        ctx.camMode = Context.CM_OBJECT2;
                    }
                    if (cam == 3)
                    {
                        ctx.camMode = Context.CM_OBJECT3;
                    }
                    if (cam == 4)
                    {
                        ctx.camMode = Context.CM_OBJECT4;
                    }
                }


            }
        }
        if (ctx.curWind > .1f && ctx.showWindsock==true)
        {
            float speed=ctx.wind.getWindVect(ctx.getGameCamera().transform.position).magnitude;
                // Treats the magnitude as metres per second and converts it to mph, keeping one
                // decimal. Example: 10 gives 36000 * .621371 / 1000 = 22.37, then (int)223.7 =
                // 223, then 22.3.
                speed = ((speed * 3600f) * .621371f) / 1000f;
                speed = (int)(speed*10);
                speed /= 10;
			GUI.Label(new Rect(getX(0.20f),getY(0.94f),getX(0.10f),getY(0.10f)), ""+speed+" mph");
        }
		// Model speed is shown only above 23 FPS and when the close camera is enabled; a model
		// without a rigidbody reads 0.
		if (ctx.modelObject!=null && ctx.fps>23 && ctx.showCloseCam == true)
        {
            float speed=0f;
            if (ctx.modelObject.rigidbody != null)
            {
                speed = ctx.modelObject.rigidbody.velocity.magnitude;
            }
            speed = ((speed * 3600f) * .621371f) / 1000f;
            speed = (int)(speed*10);
            speed /= 10;
			// Unlike the wind label, this one drops the decimal: 22.3 shows as 22.
			GUI.Label(new Rect(getX(0.87f),getY(0.94f),getX(0.15f),getY(0.10f)), ""+ (int)speed+" mph");
		}
// The FPS label is drawn in every layout that reaches this point.
GUI.Label(new Rect(getX(0.00f),getY(0.94f),getX(0.10f),getY(0.10f)),"FPS: "+(int)(ctx.fps));
		
        if (showHints == 0)
            return;

        string leftText = string.Empty;
        string rightText = string.Empty;

        // controlMode 1 to 4 picks which stick carries each of the four functions in the hint
        // text; other values leave both panes empty.
        if (ctx.controlMode == 1)
        {
            leftText = "Left Stick Control Area" + "\n\n" + "Thumb slide here to\n move the left stick.\n\nUp/Down - Elevator\nSideways - Rudder";
            rightText = "Right Stick Control Area" + "\n\n" + "Thumb slide here to\n move the right stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
        }
        if (ctx.controlMode == 2)
        {
            leftText = "Left Stick Control Area" + "\n\n" + "Thumb slide here to\n move the left stick.\n\nUp/Down - Throttle\nSideways - Rudder";
            rightText = "Right Stick Control Area" + "\n\n" + "Thumb slide here to\n move the right stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
        }
        if (ctx.controlMode == 3)
        {
            leftText = "Left Stick Control Area" + "\n\n" + "Thumb slide here to\n move the left stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
            rightText = "Right Stick Control Area" + "\n\n" + "Thumb slide here to\n move the right stick.\n\nUp/Down - Throttle\nSideways - Rudder";
        }
        if (ctx.controlMode == 4)
        {
            leftText = "Left Stick Control Area" + "\n\n" + "Thumb slide here to\n move the left stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
            rightText = "Right Stick Control Area" + "\n\n" + "Thumb slide here to\n move the right stick.\n\nUp/Down - Elevator\nSideways - Rudder";
        }
        // Boats and cars replace the stick text with steering and throttle areas, and modes 5 and
        // 6 swap which side each appears on.
        if (ctx.mType == Context.M_BOAT)
        {
            if (ctx.controlModeBoat == 5)
            {
                leftText = "Rudder Control Area" + "\n\n" + "Slide sideways controls steering";
                rightText = "Throttle Control Area" + "\n\n" + "Slide Up/Down controls Throttle";
            }

            if (ctx.controlModeBoat == 6)
            {
                rightText = "Rudder Control Area" + "\n\n" + "Slide sideways controls steering";
                leftText = "Throttle Control Area" + "\n\n" + "Slide Up/Down controls Throttle";
            }
        }
        if (ctx.mType == Context.M_CAR)
        {
            if (ctx.controlModeBoat == 5)
            {
                leftText = "Steering Control Area" + "\n\n" + "Slide sideways controls steering";
                rightText = "Throttle Control Area" + "\n\n" + "Slide Up/Down controls Throttle";
            }

            if (ctx.controlModeBoat == 6)
            {
                rightText = "Steering Control Area" + "\n\n" + "Slide sideways controls steering";
                leftText = "Throttle Control Area" + "\n\n" + "Slide Up/Down controls Throttle";
            }
        }

        // Moving the controller's axis 3 hides the hints. On Windows a reading of -1 is treated
        // like rest and does not hide them.
        if (SystemInfo.operatingSystem.IndexOf("Windows") >= 0)
        {
            if (ctx.ctl.getAxis(3) != 0 && ctx.ctl.getAxis(3) != -1)
            {
                showHints = 0;
            }               
        }

        if (SystemInfo.operatingSystem.IndexOf("Mac OS X") >= 0)
        {
            if (ctx.ctl.getAxis(3) != 0)
            {
                showHints = 0;
            }
        }

        // With a MOGA state of 2, moving axis 3 or any of axes 1, 2 or 4 hides the hints, and the
        // banner itself can be tapped to hide them.
        if (ctx.ctl.mogaConnected == 2)
        {
			if(ctx.ctl.getAxis(3) != 0 && ctx.ctl.getAxis(3) != -1 )
			{
				showHints=0;
			}
			else if(ctx.ctl.getAxis(1) != 0 ||
				ctx.ctl.getAxis(2) != 0 ||
				ctx.ctl.getAxis(4) != 0)
			{
				showHints = 0;
			}
        	if (GUI.Button(new Rect(getX(0.20f), getY(0.1f), 
				getX(0.60f), getY(0.20f)), "MOGA Controller Detected\n\n"
			+"Tip: Trim or control the throttle onscreen."))
        	{
            	showHints = 0;
        	}
        }

        // Tapping either hint pane hides both from the next GUI pass on.
        if (GUI.Button(new Rect(getX(0.01f), getY(0.39f), getX(0.40f), getY(0.60f)), leftText))
        {
            showHints = 0;
        }
        if (GUI.Button(new Rect(getX(0.59f), getY(0.39f), getX(0.40f), getY(0.60f)), rightText))
        {
            showHints = 0;
        }

    }

    /// <summary>
    /// Each choice sets the skill level and the controller's expo to -.2, then closes the picker by
    /// resetting skill.
    /// </summary>
    void OnGUI_Skill()
    {
        if (GUI.Button(new Rect(getX(0.35f), getY(0.2f), getX(0.3f), getY(0.1f)), "1 - Slow"))
        {
            ctx.curSkill = 1;
            ctx.ctl.expo = -.2f;
            skill = 0f;
        }
        if (GUI.Button(new Rect(getX(0.35f), getY(0.4f), getX(0.3f), getY(0.1f)), "2 - Medium"))
        {
            ctx.curSkill = 2;
            ctx.ctl.expo = -.2f;
            skill = 0f;
        }
        if (GUI.Button(new Rect(getX(0.35f), getY(0.6f), getX(0.3f), getY(0.1f)), "3 - Fast"))
        { 
            ctx.curSkill = 3;
            ctx.ctl.expo = -.2f;
            skill = 0f;
        }

    }

    void OnGUI_CMode()
    {
        if (GUI.Button(new Rect(getX(0.35f), getY(0.3f), getX(0.3f), getY(0.1f)), "0 - Joystick"))
        {
            ctx.getGX().setControlSource(0);
            cmode = 0f;
        }
        if (GUI.Button(new Rect(getX(0.35f), getY(0.5f), getX(0.3f), getY(0.1f)), "1 - Tilt and Swipe"))
        {
            ctx.getGX().setControlSource(1);
            cmode = 0f;
        }
        if (GUI.Button(new Rect(getX(0.35f), getY(0.7f), getX(0.3f), getY(0.1f)), "2 - Tilt to turn"))
        {
            ctx.getGX().setControlSource(2);
            cmode = 0f;
        }
        if (GUI.Button(new Rect(getX(0.35f), getY(0.9f), getX(0.3f), getY(0.1f)), "3 - Joystick"))
        {
            // Option 3 also forces skill level 2 along with control source 3.
            ctx.curSkill = 2;
            ctx.getGX().setControlSource(3);
            cmode = 0f;
        }

    }
	
    /// <summary>
    /// Clamps the fraction to 0 to 1 and scales it by the design width. For example, getX(0.4) is
    /// 40% of that width and getX(1.5) is the full width.
    /// </summary>
    private float getX(float f)
    {
        if (f < 0)
        {
            f = 0;
        }
        if (f > 1)
        {
            f = 1;
        }
        return (Context.getDesignWidth() * f);
    }
    private float getY(float f)
    {
        if (f < 0)
        {
            f = 0;
        }
        if (f > 1)
        {
            f = 1;
        }
        return (Context.getDesignHeight() * f);
    }
	/// <summary>
	/// Runs every Update. When crashFlag is 1 it handles the crash once, moving the flag to 2, and
	/// starts crashTime. After more than 3 seconds it sets Time.timeScale to 0; from then on
	/// Time.deltaTime is 0, so the timer stops and the scene stays frozen.
	/// </summary>
	protected void handleModelCrash()
	{
		if (ctx.modelObject!=null && ctx.crashFlag==1)
		{
			// A crashed variant replaces the live model only if the model has one and its
			// loadMethod is 0; otherwise the model is left in place and only the timer and flag
			// change.
			if(ctx.getModelC(ctx.curModel)!=null && ctx.getModelGameItem(ctx.curModel).loadMethod == 0)
			{
				// The pose is copied before Destroy so the crashed model appears exactly where the
				// intact one was.
				rot=ctx.modelObject.transform.rotation;
				pos=ctx.modelObject.transform.position;
				Shadow so1 = ctx.modelObject.GetComponent<Shadow>();
				if(so1!=null && so1.shadow!=null)
				{
					// The shadow is a separate object, so it is destroyed explicitly; otherwise it
					// would be left behind when the model goes.
					Destroy(so1.shadow);
				}
				Destroy(ctx.modelObject);
				UnityEngine.Object crashedModel=Instantiate(ctx.getModelC(ctx.curModel),pos,rot);
				// The replacement is renamed ModelObject, the name an instantiated prefab would
				// not have by default, since Unity appends "(Clone)".
				crashedModel.name ="ModelObject";
				if(Context.debugFlag)
                    Debug.Log("Loaded crashed model " + crashedModel.name);
				crashTime = 0;
				ctx.crashFlag = 2;
				
			}
			else
			{
				crashTime = 0;
				ctx.crashFlag = 2;
			}
		}
		
	    if (crashTime >=0)
	    {
	        crashTime = crashTime + Time.deltaTime;
	        if (crashTime > 3)
	        {
	            Time.timeScale = 0f;
	        }
		}

	}
}
