/*
 * Drives one of two joystick preview cameras, picked by the object's name CamLJS or CamRJS, which
 * render a 3D stick model. Flat GUI textures are used instead once the frame rate drops to 15 or
 * below. Each frame the script fetches Context again and, in some modes, moves both cameras to
 * follow ctx.mobj. It then chooses between the cameras and the textures, sizes this camera's
 * square viewport, and tilts the stick gimbals by two controller axes. trans maps the logical
 * channels to axis indexes.
 */
using UnityEngine;
public class CamStickControl : MonoBehaviour
{
  private Context ctx;
  private GameObject ls;
  private GameObject rs;
  private GameObject lsb;
  private GameObject rsb;
  private GameObject closeUpCam;
  private GameObject camLJS;
  private GameObject camRJS;
  private Transform rot1;
  private Transform rot2;
  /// <summary>
  /// Start sets this true once and Update only ever clears it, so a single frame at 15 fps or lower
  /// switches to textures for the object's lifetime.
  /// </summary>
  private bool useNewStick = false;
  /// <summary>
  /// ch1 and ch2 are logical channels passed through trans; deg1 and deg2 are the tilt in degrees
  /// at full axis deflection.
  /// </summary>
  public int ch1 = 1;
  public int ch2 = 2;
  public int deg1 = 30;
  public int deg2 = 30;
  private int k;
  private void Start()
  {
    ctx = Context.getContext();
    if(ctx == null)
    {
      return;
    }
    ls = GameObject.Find("LStick");
    rs = GameObject.Find("RStick");
    lsb = GameObject.Find("LStickBase");
    rsb = GameObject.Find("RStickBase");
    closeUpCam = GameObject.Find("CloseUpCam");
    camLJS = GameObject.Find("CamLJS");
    camRJS = GameObject.Find("CamRJS");
    // Seeding fps at 100 keeps Update from switching to textures until something lowers ctx.fps.
    ctx.fps = 100F;
    ctx.timeleft = 0F;
    useNewStick = true;
  }
  Vector3 mpos;
  private void Update()
  {
    ctx = Context.getContext();
    if(ctx == null)
    {
      return;
    }
    if(ctx.fps <= 15F)
    {
      useNewStick = false;
    }
    // The cameras follow the model only in x and z; each keeps its own height.
    if(ctx.getGX().getGameMode() == 1F)
    {
      if(ctx.mobj != null)
      {
        mpos = ctx.mobj.transform.position;
        if(camRJS != null)
        {
          mpos.y = camRJS.transform.localPosition.y;
          camRJS.transform.localPosition = mpos;
        }
        if(camLJS != null)
        {
          mpos.y = camLJS.transform.localPosition.y;
          camLJS.transform.localPosition = mpos;
        }
      }
    }
    // With the sticks hidden, this camera is disabled too, so Update returns early further down.
    if(ctx.getGX().getControlShowStick() == 0F)
    {
      ls.guiTexture.enabled = false;
      rs.guiTexture.enabled = false;
      lsb.guiTexture.enabled = false;
      rsb.guiTexture.enabled = false;
      camera.enabled = false;
    }
    else
    {
      if(useNewStick == true)
      {
        ls.guiTexture.enabled = false;
        rs.guiTexture.enabled = false;
        lsb.guiTexture.enabled = false;
        rsb.guiTexture.enabled = false;
        camera.enabled = true;
        closeUpCam.camera.enabled = true;
        if(ctx.showCloseCam == false)
        {
          closeUpCam.camera.enabled = false;
        }
      }
      else
      {
        camera.enabled = false;
        closeUpCam.camera.enabled = false;
        ls.guiTexture.enabled = true;
        rs.guiTexture.enabled = true;
        lsb.guiTexture.enabled = true;
        rsb.guiTexture.enabled = true;
      }
    }
    // Boats and cars never get the close-up camera, whatever was chosen above.
    if((ctx.mType == Context.M_BOAT) || (ctx.mType == Context.M_CAR))
    {
      closeUpCam.camera.enabled = false;
    }
    if(ctx.camMode == Context.CM_OBJECT1)
    {
      if(closeUpCam != null)
      {
        closeUpCam.camera.enabled = false;
      }
      if(ctx.mobj != null)
      {
        mpos = ctx.mobj.transform.position;
        if(camRJS != null)
        {
          mpos.y = camRJS.transform.localPosition.y;
          camRJS.transform.localPosition = mpos;
        }
        if(camLJS != null)
        {
          mpos.y = camLJS.transform.localPosition.y;
          camLJS.transform.localPosition = mpos;
        }
      }
    }
    if(camera.enabled == false)
    {
      return;
    }
    // For 1600x900 the size is 0.16875, and the rect is 0.16875 by 0.3, which is 270x270 pixels.
    // This square matches aspect 1.
    float ratio = (float)Screen.width / Screen.height;
    float invRatio = (float)Screen.height / Screen.width;
    camera.aspect = 1F;
    float size = 0.3f * invRatio;
    if(name == "CamLJS")
    {
      camera.rect = new Rect(0.1f * invRatio, 0.1f, size * 1f, size * ratio);
    }
    if(name == "CamRJS")
    {
      // Mirrors the left rect, so the right edge sits the same margin from the screen edge.
      camera.rect = new Rect(1f - (0.1f * invRatio + size), 0.1f, size * 1f, size * ratio);
    }
    // An axis value of 0.5 with deg1 30 tilts the stick 15 degrees about X; ch1 is negated for the
    // Z tilt.
    float axisX = ctx.ctl.getAxis(trans(ctx, ch2));
    float axisZ = - ctx.ctl.getAxis(trans(ctx, ch1));
    // The gimbal lookups are cached, and retried each frame while they are not found.
    if(rot1 == null)
    {
      rot1 = transform.Find("stick8/YGimbal_mov/YGimbal_rot");
    }
    if(rot2 == null)
    {
      rot2 = transform.Find("stick8/YGimbal_mov/YGimbal_rot/XGimbal_mov/XGimbal_rot");
    }
    if((rot1 == null) && (Context.debugFlag))
    {
      Debug.Log(" rot1 is null");
    }
    if(rot1 != null)
    {
      rot1.localRotation = Quaternion.Euler(deg1 * axisX, 0F, 0F);
    }
    if(rot2 != null)
    {
      rot2.localRotation = Quaternion.Euler(0F, 0F, deg2 * axisZ);
    }
  }
  /// <summary>
  /// Returns 0 when controlMode is outside 1 to 4 and no boat override applies. For example, mode 3
  /// maps channel 1 to axis 4.
  /// </summary>
  private int trans(Context ctx, int ind)
  {
    int ret = 0;
    if(ctx.controlMode == 1)
    {
      if(ind == 1)
      {
        ret = 1;
      }
      if(ind == 2)
      {
        ret = 3;
      }
      if(ind == 3)
      {
        ret = 2;
      }
      if(ind == 4)
      {
        ret = 4;
      }
    }
    if(ctx.controlMode == 2)
    {
      if(ind == 1)
      {
        ret = 1;
      }
      if(ind == 2)
      {
        ret = 2;
      }
      if(ind == 3)
      {
        ret = 3;
      }
      if(ind == 4)
      {
        ret = 4;
      }
    }
    if(ctx.controlMode == 3)
    {
      if(ind == 1)
      {
        ret = 4;
      }
      if(ind == 2)
      {
        ret = 3;
      }
      if(ind == 3)
      {
        ret = 2;
      }
      if(ind == 4)
      {
        ret = 1;
      }
    }
    if(ctx.controlMode == 4)
    {
      if(ind == 1)
      {
        ret = 4;
      }
      if(ind == 2)
      {
        ret = 2;
      }
      if(ind == 3)
      {
        ret = 3;
      }
      if(ind == 4)
      {
        ret = 1;
      }
    }
    // Overrides the mapping above for boats and cars outside demo mode: mode 5 copies controlMode
    // 1 and mode 6 copies controlMode 4.
    if(ctx.demoMode == 0)
    {
      if((ctx.mType == Context.M_BOAT) || (ctx.mType == Context.M_CAR))
      {
        if(ctx.controlModeBoat == 5)
        {
          if(ind == 1)
          {
            ret = 1;
          }
          if(ind == 2)
          {
            ret = 3;
          }
          if(ind == 3)
          {
            ret = 2;
          }
          if(ind == 4)
          {
            ret = 4;
          }
        }
      }
    }
    if(ctx.demoMode == 0)
    {
      if((ctx.mType == Context.M_BOAT) || (ctx.mType == Context.M_CAR))
      {
        if(ctx.controlModeBoat == 6)
        {
          if(ind == 1)
          {
            ret = 4;
          }
          if(ind == 2)
          {
            ret = 2;
          }
          if(ind == 3)
          {
            ret = 3;
          }
          if(ind == 4)
          {
            ret = 1;
          }
        }
      }
    }
    return ret;
  }
}
