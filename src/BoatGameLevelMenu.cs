/*
 * Runs a level's on-screen overlay. Each frame, Update fetches the shared Context again, handles
 * any pending crash, and advances the balloon-challenge timer. OnGUI scales everything to a
 * 600x400 virtual canvas and draws either the default buttons and readouts, or the challenge panel
 * followed by those defaults. Balloon counts arrive through addBaloon and popBaloon calls from
 * elsewhere. When the pops reach the total, the run time is recorded and compared with a static
 * best time.
 */
using UnityEngine;
public class BoatGameLevelMenu : MonoBehaviour
{
  private Context ctx;
  /// <summary>
  /// Static, so it persists across Application.LoadLevel reloads in the same run; 999 marks "no
  /// time yet" and is tested before the best time is shown.
  /// </summary>
  private static float bestTime = 999F;
  private Quaternion rot;
  private Vector3 pos;
  private bool stickMoved;
  private int balPop;
  private int balTot;
  private int timeSec;
  private float timeSecF;
  private float lapTime;
  /// <summary>
  /// Phase of the challenge held as a float: 0 is waiting for Start, 1 is timing, 2 is finished.
  /// </summary>
  private float start;
  /// <summary>
  /// 1 shows the control-area hints. Any stick movement or tap on a hint sets it to 0, and
  /// OnGUI_Default then returns after the readouts.
  /// </summary>
  private float showHints = 1F;
  private ScreenShot pic = new ScreenShot();
  private void Start()
  {
    start = 0F;
    // Returning here leaves the model unspawned, but Update fetches the context again every frame.
    ctx = Context.getContext();
    if(ctx == null)
    {
      return;
    }
    ctx.instantiateModel();
    ctx.instantiateLandscape();
    timeSecF = 0F;
  }
  private void Update()
  {
    ctx = Context.getContext();
    if(ctx == null)
    {
      return;
    }
    if(ctx.ctl == null)
    {
      return;
    }
    handleModelCrash();
    if(Input.GetKeyDown(KeyCode.Escape))
    {
      Application.LoadLevel(Context.LEVEL_MENU);
    }
    // OnGUI picks its layout from this copy of the game type.
    gameType = ctx.gType;
    // The timer only accumulates while running and while at least one balloon remains unpopped.
    if(start == 1F && (balTot - balPop) > 0)
    {
      timeSecF = timeSecF + Time.deltaTime;
    }
    // Setting start to 2 makes this block run once per run.
    if(start == 1F && (balTot - balPop) <= 0)
    {
      start = 2F;
      lapTime = timeSecF;
      if(lapTime < bestTime)
      {
        bestTime = lapTime;
      }
    }
    timeSec = (int)timeSecF;
  }
  /// <summary>
  /// The argument is ignored; every call counts one balloon, so repeated calls for the same balloon
  /// count twice.
  /// </summary>
  public void addBaloon(int i)
  {
    balTot = balTot + 1;
  }
  public void popBaloon(int i)
  {
    balPop = balPop + 1;
  }
  private float gameType = Context.G_DEFAULT;
  private float natWidth = 600F;
  private float natHeight = 400F;
  private void OnGUI()
  {
    if(ctx == null)
    {
      return;
    }
    // Maps the 600x400 virtual canvas onto the real screen; on a 1200x800 screen, getX(0.5)=300 is
    // drawn at pixel 600.
    GUI.matrix = Matrix4x4.TRS(
        new Vector3(0f, 0f, 0f),
        Quaternion.identity,
        new Vector3(Screen.width / natWidth, Screen.height / natHeight, 1f));
    if(gameType == Context.G_DEFAULT)
    {
      OnGUI_Default();
    }
    else if(gameType == Context.G_BALPOP1)
    {
      OnGUI_Balpop1();
    }
  }
  private void OnGUI_Balpop1()
  {
    // Cleared every frame in this mode, so the trailing OnGUI_Default call never draws the
    // control-area hints here.
    showHints = 0F;
    if(start == 0F)
    {
      // LockThrottle(-1, 1) is applied every frame until Start is pressed; pressing Start switches
      // it to (-0.5, 0).
      ctx.ctl.LockThrottle(- 1F, 1F);
    }
    if(start == 0F)
    {
      GUI.Label(new Rect(getX(0.3f), getY(0.7f), getX(0.4f), getY(0.1f)), "Goal: Pop all baloons for the fastest time!");
      if(GUI.Button(new Rect(getX(0.4f), getY(0.8f), getX(0.2f), getY(0.1f)), "Start"))
      {
        start = 1F;
        timeSecF = 0F;
        ctx.ctl.LockThrottle(- 0.5F, 0F);
      }
    }
    if(start == 2F)
    {
      string bestStr = string.Empty;
      string s2 = " - Reset for new run.";
      if(bestTime != 999F)
      {
        bestStr = " Best time=" + bestTime.ToString("0.00");
      }
      GUI.Label(new Rect(getX(0.35f), getY(0.7f), getX(0.4f), getY(0.1f)), "Your time=" + lapTime.ToString("0.00") + bestStr);
    }
    if(start == 1F)
    {
      GUI.Button(new Rect(getX(0.3f), getY(0.8f), getX(0.4f), getY(0.1f)), "Total=" + balTot + " Popped=" + balPop + " Seconds=" + timeSecF.ToString("0.00"));
    }
    OnGUI_Default();
  }
  private void OnGUI_Default()
  {
    // Reset reloads the play level, which rebuilds this object; only the static best time carries
    // over.
    if(GUI.Button(new Rect(getX(0.01f), getY(0.01f), getX(0.1f), getY(0.1f)), "Menu"))
    {
      Application.LoadLevel(Context.LEVEL_MENU);
    }
    if(GUI.Button(new Rect(getX(0.86f), getY(0.01f), getX(0.1f), getY(0.1f)), "Reset"))
    {
      Application.LoadLevel(Context.LEVEL_PLAY);
    }
    if(ctx.curWind > 0.1F && ctx.showWindsock)
    {
      float windMPH = ctx.windVect.magnitude;
      // Converts m/s to mph: times 3600 s/h, times 0.621371 mi/km, divided by 1000 m/km. 5 m/s
      // gives 11.1847, then 111 after the cast, then 11.1.
      windMPH = (windMPH) * 3600 * (0.621371F) / 1000F;
      // The int cast truncates rather than rounds, keeping one decimal place.
      windMPH = (int)(windMPH * 10F);
      windMPH = (windMPH / 10F);
      GUI.Label(new Rect(getX(0.36f), getY(0.9f), getX(0.1f), getY(0.1f)), "" + windMPH + "\nmph");
    }
    // Speed is shown only with a model present, fps above 23 and the close camera enabled; the
    // model must have a rigidbody.
    if((ctx.modelObject != null) && (ctx.fps > 23F) && (ctx.showCloseCam))
    {
      float v = ctx.modelObject.rigidbody.velocity.magnitude;
      v = (v) * 3600 * (0.621371f) / 1000f;
      v = (int)(v * 10f);
      v = (v / 10f);
      GUI.Label(new Rect(getX(0.58f), getY(0.9f), getX(0.1f), getY(0.1f)), "" + v + "\nmph");
    }
    if(showHints == 0F)
    {
      return;
    }
    string leftText = string.Empty;
    string rightText = string.Empty;
    // Control modes 1 to 4 choose the stick layout text; any other value leaves both hint buttons
    // blank.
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
    // For boats, modes 5 and 6 replace the stick text, and the two modes swap which side steers.
    if(ctx.mType == Context.M_BOAT)
    {
      if(ctx.controlModeBoat == 5)
      {
        leftText = "Rudder Control Area\n\nSlide sideways controls steering";
        rightText = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
      }
      if(ctx.controlModeBoat == 6)
      {
        rightText = "Rudder Control Area\n\nSlide sideways controls steering";
        leftText = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
      }
    }
    // Axis 3 moving away from rest hides the hints. On Windows both 0 and -1 count as rest; on Mac
    // OS X only 0 does.
    if(SystemInfo.operatingSystem.IndexOf("Windows") >= 0)
    {
      if((ctx.ctl.getAxis(3) != 0F) && (ctx.ctl.getAxis(3) != -1F))
      {
        showHints = 0F;
      }
    }
    if(SystemInfo.operatingSystem.IndexOf("Mac OS X") >= 0)
    {
      if((ctx.ctl.getAxis(3) != 0F))
      {
        showHints = 0F;
      }
    }
    // When mogaConnected is 2, any input on axes 1 to 4 or a tap on the notice hides the hints.
    if(ctx.ctl.mogaConnected == 2F)
    {
      if((ctx.ctl.getAxis(3) != 0F) && (ctx.ctl.getAxis(3) != -1F))
      {
        showHints = 0F;
      }
      else if((ctx.ctl.getAxis(1) != 0F) || (ctx.ctl.getAxis(2) != 0F) || (ctx.ctl.getAxis(4) != 0F))
      {
        showHints = 0F;
      }
      if(GUI.Button(new Rect(getX(0.2f), getY(0.1f), getX(0.6f), getY(0.2f)), "MOGA Controller Detected\n\nTip: Trim or control the throttle onscreen."))
      {
        showHints = 0F;
      }
    }
    if(GUI.Button(new Rect(getX(0.01f), getY(0.39f), getX(0.4f), getY(0.6f)), leftText))
    {
      showHints = 0F;
    }
    if(GUI.Button(new Rect(getX(0.59f), getY(0.39f), getX(0.4f), getY(0.6f)), rightText))
    {
      showHints = 0F;
    }
  }
  /// <summary>
  /// Stays at -1 until a crash is handled; afterwards it counts seconds toward the reload.
  /// </summary>
  private float crashTime = -1F;
  /// <summary>
  /// Clamps f to [0,1] and scales it to the virtual width: 0.3 gives 180, and 1.5 is clamped to
  /// 600.
  /// </summary>
  private float getX(float f)
  {
    if(f < 0F)
    {
      f = 0F;
    }
    if(f > 1F)
    {
      f = 1F;
    }
    return natWidth * f;
  }
  private float getY(float f)
  {
    if(f < 0F)
    {
      f = 0F;
    }
    if(f > 1F)
    {
      f = 1F;
    }
    return natHeight * f;
  }
  /// <summary>
  /// crashFlag 1 means a crash is pending. The model's separate shadow object is destroyed first,
  /// then a fresh instance of the current model is placed at the old pose. Setting crashFlag to 2
  /// stops this from repeating, and the timer started here reloads the play level after 3 seconds.
  /// </summary>
  protected void handleModelCrash()
  {
    if(ctx.modelObject != null)
    {
      if(ctx.crashFlag == 1F)
      {
        if(ctx.getModelC(ctx.curModel) != null)
        {
          rot = ctx.modelObject.transform.rotation;
          pos = ctx.modelObject.transform.position;
          Shadow sh = (Shadow)ctx.modelObject.GetComponent(typeof(Shadow));
          if(sh != null)
          {
            if(sh.shadow != null)
            {
              Destroy(sh.shadow);
            }
          }
          Destroy(ctx.modelObject);
          var model = Instantiate(ctx.getModelC(ctx.curModel), pos, rot);
          model.name = "ModelObject";
          if (Context.debugFlag)
              Debug.Log ("Loaded crashed model " + model.name);
          crashTime = 0F;
          ctx.crashFlag = 2F;
        }
        else
        {
          crashTime = 0F;
          ctx.crashFlag = 2F;
        }
      }
    }
    // The timer only runs once a crash has set it to 0; the reload rebuilds this object with crashTime
    // back at -1.
    if(crashTime >= 0F)
    {
      crashTime = crashTime + Time.deltaTime;
      if(crashTime > 3F)
      {
        crashTime = 0F;
        Application.LoadLevel(Context.LEVEL_PLAY);
      }
    }
  }
}
