/*
 * A Unity camera controller that places and aims this camera each frame around the player object
 * held in the shared Context. Start registers the camera with the Context, and resetCamMode turns
 * the Context's camMode and mType into viewMode, chaseMode and chase offsets; Update calls
 * resetCamMode again whenever camMode changes. In player mode GameModeFollow places the camera
 * behind the object's current tile, and when it succeeds Update stops there. Otherwise Update
 * keeps the ground, landscape and light near the object, moves the camera by chaseMode, then aims
 * and zooms it by viewMode. OnPreCull keeps a sky dome centred on the camera.
 */
using UnityEngine;
using System;

public class LookAtCamera : MonoBehaviour
{

	/// <summary>
	/// Shared game state fetched in Start; Update and OnPreCull do nothing while it is null.
	/// </summary>
	private Context ctx;
	
	public float chaseMode = 1f; // 1=enable external chase camera, 2=enable internal chase, 0=off (to get lookat effect)

	// lookat mode=0, camera mode=1, top down=2, etc?
	public float viewMode = 0f;
	
	// External Chase Camera
	private float chaseSpeed = 10;
	/// <summary>
	/// Defaults only; resetCamMode and GameModeFollow overwrite chaseDist and chaseSpeed.
	/// </summary>
	private float chaseDist = 10;
	/// <summary>
	/// Offsets in the player object's local space, turned into world points through its
	/// localToWorldMatrix in Update.
	/// </summary>
	private Vector3 followPoint = new Vector3(20, 0, 0);
	private Vector3 lookAtPoint = new Vector3(0, 0, 0);
	private Vector3 relCamPoint = new Vector3(0, 2, 0);
	
	private GameObject floor;
    private GameObject floorCube;
    private GameObject floorCube1;
    private GameObject closeCam;
	/// <summary>
	/// Normalised screen offset of the aim point for viewMode 1, kept between frames; 0 means
	/// screen centre.
	/// </summary>
	private float cx = -1, cy = -1;
	private GameObject light;
	private TOD_Sky sky;
	private Vector3 pos1, pos2, pos3;
	private Vector3 mpos, mposFollow, mposFollow1, mposLookAt, mposLookAt1;
	
	/// <summary>
	/// Index of the 100-unit band of the camera's distance from the origin; the grass floor is
	/// re-centred only when this index changes.
	/// </summary>
	private int floorSection;
	private float oldX, oldZ;
	private float savedY;
	private float seeOnce;
	
	/// <summary>
	/// -1 means no camMode seen yet; Update seeds it with the first value so it does not rerun
	/// resetCamMode, which Start has already run.
	/// </summary>
	private float oldCamMode=-1;
	
	
	private void Start()
	{	
		ctx = Context.getContext();
		if (ctx == null)
		{
			return;
		}
		ctx.setGameCamera(gameObject);
		// resetCamMode reads ctx, so it must come after the null check.
		resetCamMode();
        closeCam = GameObject.Find("CloseUpCam");
		
        light = GameObject.Find("DirectionalLight");
        light.active = true;
        light.light.intensity = ctx.lightIntensity;
		
		if (camera != null)
			{
			camera.nearClipPlane = 1;
			// Update resets these planes every frame, so these values hold only until the first
			// Update.
			camera.farClipPlane = 1201;
			}
	}
	
	protected void OnPreCull()
	{
		if (ctx == null)
		{
			return;
		}

		// The sky is looked up lazily; on the frame it is found nothing is scaled yet.
		if (sky == null) {
			// get TOD sky script, if configured
			if (ctx.skyDome)
			{
				sky = ctx.skyDome.GetComponent<TOD_Sky>();
			}
		} else {
			light.active = false;
			// Scaling the dome to 95% of the far plane keeps it inside the view; a far plane of
			// 1000 gives a scale of 950.
			float skyScale = 0.95f * camera.farClipPlane;
            sky.transform.localScale = new Vector3(skyScale, skyScale, skyScale);
            sky.transform.position = transform.position;
		}
	}
	
	/// <summary>
	/// Each camMode is tested on its own, and a value that matches none of the branches leaves the
	/// previous settings in place; inside a branch the mType test overrides the defaults set just
	/// above it.
	/// </summary>
	private void resetCamMode() {
		if (ctx.camMode == Context.CM_NORMAL) {
			viewMode = 0f;
			chaseMode = 0f;
		}
		if (ctx.camMode == Context.CM_TOP) {
			viewMode = 2f;
			chaseMode = 0f;
		}
		if (ctx.camMode == Context.CM_FRONT) {
			viewMode = 3f;
			chaseMode = 0f;
		}
        if (ctx.camMode == Context.CM_OBJECT1)
        {
			viewMode = 0f;
			chaseMode = 1f;
			chaseDist = 10;
			chaseSpeed = 10;
			followPoint = new Vector3(0f, 0f, 0f);
			lookAtPoint = new Vector3(0f, 0f, 0f);
			if (ctx.mType == Context.M_HELI) {
				chaseDist = 5;
				chaseSpeed = 10;
				followPoint = new Vector3(0f, 0.2f, 0f);
				lookAtPoint = new Vector3(0f, 0f, 0f);
			}
			if (ctx.mType == Context.M_PLANE) {
				chaseDist = 0;
				chaseSpeed = 10;
				followPoint = new Vector3(5, 1, 0);
				lookAtPoint = new Vector3(0, 0, 0);
			}
			
		}
        if (ctx.camMode == Context.CM_OBJECT2)
        {
			viewMode = 4f;
			chaseMode = 1f;
			chaseDist = 10;
			chaseSpeed = 1;
			followPoint = new Vector3(10, 2, 0);
			lookAtPoint = new Vector3(-1, 2, 0);
			if (ctx.mType == Context.M_CAR) {
				chaseDist = 20;
				chaseSpeed = 5;
				followPoint = new Vector3(0, 1.7f, 0);
				lookAtPoint = new Vector3(0, 0, 0);
			}
		}
		
        if (ctx.camMode == Context.CM_OBJECT3)
        {
			viewMode = 4f;
			chaseMode = 1f;
			chaseDist = 10;
			chaseSpeed = 10;
			followPoint = new Vector3(8, 2, 0);
			lookAtPoint = new Vector3(-6, 2, 0);
			if (ctx.mType == Context.M_CAR) {
				chaseDist = 7;
				chaseSpeed = 5;
				followPoint = new Vector3(0, 0.9f, 0);
				lookAtPoint = new Vector3(0, 0, 0);
			}
		}
		
        if (ctx.camMode == Context.CM_OBJECT4)
        {
			// 998 matches no aiming branch in Update, so the rotation set by the internal chase
			// stays as set.
			viewMode = 998f;
			chaseMode = 2f;
			chaseDist = 10;
			chaseSpeed = 10;
			followPoint = new Vector3(0, 2, 0);
			lookAtPoint = new Vector3(-1, 2, 0);
			if (ctx.mType == Context.M_CAR) {
				chaseDist = 0;
				chaseSpeed = 10;
				followPoint = new Vector3(0, 0.9f, 0);
				lookAtPoint = new Vector3(-1, 0.9f, 0);
			}
		}
		
		Debug.Log("camMode=" + ctx.camMode + " viewMode=" + viewMode + " chaseMode=" + chaseMode);
		Debug.Log("chaseDist=" + chaseDist + " chaseSpeed=" + chaseSpeed +
			" followPoint=" + followPoint +
			" lookAtPoint=" + lookAtPoint);
	}
	
	/// <summary>
	/// Returns 0 once it has placed and aimed the camera, or 1 when there is no world control or
	/// last tile, so Update falls back to the normal path; chaseDist and chaseSpeed stay at 0 and
	/// 30 afterwards.
	/// </summary>
	private float GameModeFollow() {
		chaseDist = 0;
		chaseSpeed = 30;
		
		float followDist = 20;
		float followHeight = 3;
		float followOff = 0.7f;
		
		WorldControl wc = ctx.getGX().wc;
		if (wc == null) {
			return (1);
		}
		if (wc.lastTile == null) {
			return (1);
		}
		
		TileObject tobj = wc.lastTile;
		Vector3 mpos = ctx.mobj.transform.position;
		// Works in the tile's local space so the follow offset runs along the tile's own axes.
		Vector3 tpos = tobj.tile.transform.worldToLocalMatrix.MultiplyPoint(mpos);
		Vector3 tpos1 = tpos;
		
		// The offset goes back along local z when the entry axis is x, otherwise along x, with
		// direction choosing the sign; cam mode 1 also centres the camera across the tile.
		// Example: direction 1 and tpos.z 35 give tpos1.z 15 at height 3.
		if (tobj.getEntryAxis().x == 1f) {
			if (tobj.getCamMode() == 1) {
				tpos1.x = 0f;
			}
			tpos1.z = tpos1.z - followDist * tobj.direction;
		} else {
			if (tobj.getCamMode() == 1) {
				tpos1.z = 0f;
			}
			tpos1.x = tpos1.x - followDist * tobj.direction;
		}
		tpos1.y = followHeight;
		
		tpos.y = tpos.y + followOff;
		
		Vector3 wpos1 = tobj.tile.transform.localToWorldMatrix.MultiplyPoint(tpos1);
		Vector3 wpos2 = tobj.tile.transform.localToWorldMatrix.MultiplyPoint(tpos);
		
		
		pos1 = camera.transform.position;
		pos2 = wpos1;
		pos3 = pos2 - pos1;
		// Steps at most chaseSpeed*deltaTime toward the target, for example 0.6 units at deltaTime
		// 0.02, and snaps onto it when closer.
		if (pos3.magnitude > (Time.deltaTime * chaseSpeed)) {
			pos3.Normalize();
			pos1.x = pos1.x + (pos3.x * Time.deltaTime * chaseSpeed);
			pos1.y = pos1.y + (pos3.y * Time.deltaTime * chaseSpeed);
			pos1.z = pos1.z + (pos3.z * Time.deltaTime * chaseSpeed);
		} else {
			pos1 = wpos1;
		}
		transform.localPosition = pos1;
		
		mpos.y = mpos.y + 0.7f;
		// Aims at the object raised by followOff in tile space.
		transform.LookAt(wpos2);
		
		
		if (ctx.landscape != null) {
			ctx.landscape.transform.localPosition = transform.localPosition;
		}
		// The light follows the camera horizontally but keeps its own height.
		Vector3 lightpos = pos1;
		lightpos.y = light.transform.localPosition.y;
		
		if (light) {
			light.transform.localPosition = lightpos;
		}
		
		return (0);
	}

    private void Update()
    {
		if (ctx == null) {
			return;
		}
		if (ctx.mobj == null) {
			return;
		}
		if (camera == null)
			{
			return;
			}
		if (oldCamMode == -1) {
			oldCamMode = ctx.camMode;
		}
		if (ctx.camMode != oldCamMode) {
			resetCamMode();
			oldCamMode = ctx.camMode;
		}
		// A return of 0 means the camera is already placed, so the rest of Update is skipped.
		if (ctx.camMode == Context.CM_PLAYER) {
			if (GameModeFollow() == 0) {
				return;
			}
		}
		
		// Floor objects are looked up by name only for these level, game and model combinations;
		// once found they are kept.
		if ((ctx.lType == Context.L_DEFAULT && ctx.mType != Context.M_BOAT) ||
			(ctx.gType == Context.G_BALPOP2 && ctx.mType != Context.M_BOAT) ||
			(ctx.lType == Context.L_CUSTOM && ctx.mType == Context.M_CAR)
			) {
			if (floor == null)
			{
				floor = GameObject.Find("GrassFloor");
			}
            if (floorCube == null)
            {
                floorCube = GameObject.Find("FloorCube");
            }
            if (floorCube1 == null)
            {
                floorCube1 = GameObject.Find("FloorCube1");
            }
		} 
		
		Vector3 tp;
		
		if (floor != null) 
		{
            MeshRenderer mr = floor.GetComponent<MeshRenderer>();
			// The grass shows in external chase, and always for a car on a custom level.
			if (chaseMode == 1) {
                mr.renderer.enabled = true;
			} else {
                mr.enabled = false;
            }
			if (ctx.lType == Context.L_CUSTOM && ctx.mType == Context.M_CAR) {
                mr.enabled = true;
			}

        }


		
        // Reset every frame before the distance-based changes below.
        camera.nearClipPlane = 1;
        camera.farClipPlane = 1000;

		
		if (ctx.landscape != null) {
            ctx.landscape.transform.localScale = new Vector3(2, 2, 2);

		}
		
		if (ctx.mobj != null)
			{
			if (floorCube != null && floorCube1 != null) 
			{
                tp = ctx.mobj.transform.position;
                
                tp.y = floorCube.transform.localPosition.y;
                // Once the object comes within 25 units of the cube's edge (half its size minus
                // 25) measured from the origin, the cube moves under the object and a second cube
                // fills the origin. Example: a size of 200 gives a threshold of 75.
                if ((Math.Abs(tp.x) > floorCube.collider.bounds.size.x/2-25) || (Math.Abs(tp.z) > floorCube.collider.bounds.size.z/2-25))
                {
                    floorCube.transform.localPosition = tp;
                    floorCube1.transform.localPosition = new Vector3(0, tp.y, 0);
                    floorCube1.active = true;
                }
                else
                {
                    floorCube.transform.localPosition = new Vector3(0, tp.y, 0);
                    floorCube1.transform.localPosition = new Vector3(0, -1000, 0);
                    floorCube1.active = false;
                }
			
				// Scales the clip range with the object's distance from the origin: at 100, near
				// is 90, far is 500 and the landscape is scaled by 100; far never drops below 200.
				if (chaseMode != 1 && ctx.mType != Context.M_CAR){
	                tp = ctx.mobj.transform.position;
	                float dist1 = tp.magnitude;
					
					if (dist1 > 20) {
						camera.nearClipPlane = dist1 - 10;
					}
					else {
						camera.nearClipPlane = 1;
					}
					
					if (dist1 < 40) {
						dist1 = 40;
					}
					camera.farClipPlane = dist1 * 5;
					
	                if (ctx.landscape != null)
	                {
	                    ctx.landscape.transform.localScale = new Vector3(dist1, dist1, dist1);
					}
				}
            }
		
			} // if (ctx.mobj != null)
		
		if (ctx.mobj != null)
			{
			mposFollow = ctx.mobj.transform.localToWorldMatrix.MultiplyPoint(followPoint);
			mposLookAt = ctx.mobj.transform.localToWorldMatrix.MultiplyPoint(lookAtPoint);
			mpos = ctx.mobj.transform.position;
			
			// Keeps the horizontal direction of the follow offset, stretched to the offset's full
			// length, and sets its height to followPoint.y.
			Vector3 tp1 = mposFollow - mpos;
			float followDist = tp1.magnitude;
			float followHeight = tp1.y;
			tp1.y = 0;
			tp1.Normalize();
			tp1.x = tp1.x * followDist;
			tp1.z = tp1.z * followDist;
			tp1.y = followPoint.y;
			
			mposFollow1 = tp1 + mpos;
			
			float catchUpSpeed = 0;
			float dist1 = 0;
			float dist2 = 0;
			float distNear = 5;
			float distFar = 150;
			
			// A camera 250 units out gives section 2.
			float range = transform.localPosition.magnitude;
			
			range = range / 100; // 100=sections
			int section = (int)(range);
			if (section != floorSection) {
				floorSection = section;
				
				if (floor != null)
				{
					floor.transform.localPosition = new Vector3(
						transform.localPosition.x,
						floor.transform.localPosition.y,
						transform.localPosition.z);
				}
			}

			pos2 = mposFollow - transform.localPosition;
			dist2 = pos2.magnitude;
			dist1 = dist2;
			if (dist1 > distFar) {
				dist1 = distFar;
			}
			if (dist1 < distNear) {
				dist1 = distNear;
			}
			// Maps the camera-to-follow-point distance, clamped to 5..150, onto 0..1 for the field
			// of view below; 77.5 gives 0.5.
			dist1 = 1-(distFar-dist1)/(distFar-distNear);
			
			// size of grass background is based on height of
			// player object
				float floorScale = mpos.y;
                if (floorScale < 10)
                {
                    floorScale = 10;
                }
                floorScale = floorScale / 10;
			if (floor != null)
				{
                floor.transform.localScale = new Vector3(floorScale, 1, floorScale);
				}
			
			if (chaseMode == 1) {
				if (closeCam != null) {
					closeCam.camera.enabled = false;
				}
				// The camera stays put within chaseDist; beyond it the speed grows with the
				// excess, so chaseSpeed 10 with dist2 15 and chaseDist 10 gives 50 units per
				// second.
				if (dist2 > chaseDist) {
					catchUpSpeed = (chaseSpeed * (dist2 - chaseDist));
					
					pos2.Normalize();
					pos2.x = pos2.x * catchUpSpeed * Time.deltaTime;
					pos2.y = pos2.y * catchUpSpeed * Time.deltaTime;
					pos2.z = pos2.z * catchUpSpeed * Time.deltaTime;
					
					pos1 = transform.localPosition;
					pos1.x = pos1.x + pos2.x;
					pos1.y = pos1.y + pos2.y;
					pos1.z = pos1.z + pos2.z;
					
					// A boat's camera height is pinned to followPoint.y.
					if (ctx.mType == Context.M_BOAT)
						{
						pos1.y = followPoint.y;
						}
					if (ctx.mType == Context.M_CAR)
						{
						RaycastHit hitpoint;
						
						// For a car a ray is cast straight down from the new spot; on a hit the
						// camera sits followPoint.y above the ground, and on a miss it keeps the
						// computed height.
						if (Physics.Raycast(pos1, new Vector3(0, -1, 0), out hitpoint)) {
						
							pos1.y = hitpoint.point.y + followPoint.y;
							savedY = pos1.y;
						}
						}
					transform.localPosition = pos1;
					
					// The light is moved only on frames when the camera moves.
					Vector3 lightpos = mpos;
					lightpos.y = light.transform.localPosition.y;
					
					if (light) {
						light.transform.localPosition = lightpos;
					}
				}
			
				if (ctx.landscape != null)
				{
					ctx.landscape.transform.localPosition = transform.localPosition;
				}
			} else if (chaseMode == 2) {
				// Internal chase copies the object's rotation, sits on the follow point, then
				// turns -90 degrees about Y.
				camera.transform.rotation = ctx.mobj.transform.rotation;
				transform.localPosition = mposFollow;
				transform.Rotate(new Vector3(0, -90, 0));
				if (ctx.landscape != null)
					{
					ctx.landscape.transform.localPosition = transform.localPosition;
					}
			}
		
		
		
			// The field of view narrows from 30 to 3 as dist1 goes from 0 to 1.
			if (viewMode == 1) {
				camera.fieldOfView = 30-27*dist1;
				if (seeOnce == 0) {
				transform.LookAt(mpos);
				seeOnce = 1;
				}
				Vector3 screenPos = camera.WorldToScreenPoint(mpos);
				float xn = (screenPos.x / camera.pixelWidth)-0.5f;
				float yn = (screenPos.y / camera.pixelHeight)-0.5f;
				// Near any screen edge the camera snaps back onto the object and the drift resets.
				if ((xn < -0.49f) || (xn > 0.49f) || 
					(yn < -0.49f) || (yn > 0.49f)) {
					
					transform.LookAt(mpos);
					cx = 0;
					cy = 0;
					xn = 0;
					yn = 0;
				}
				float xsign = 1;
				if (xn < 0) {
					xsign = -1;
				}
				if (xn == 0) {
					xsign = 0;
				}
				
				float ysign = 1;
				if (yn < 0) {
					ysign = -1;
				}
				if (yn == 0) {
					ysign = 0;
				}
				
				// The aim point drifts by the squared screen offset with its sign and is damped by
				// 0.8 each frame: xn 0.2 at deltaTime 0.02 from cx 0 gives 0.00384.
				cx = (cx + xn * xn * 6f * xsign * Time.deltaTime) * 0.8f;
				cy = (cy + yn * yn * 6f * ysign * Time.deltaTime) * 0.8f;
				screenPos.x = (cx + 0.5f) * camera.pixelWidth;
				screenPos.y = (cy + 0.5f) * camera.pixelHeight;
				Vector3 worldPos = camera.ScreenToWorldPoint(screenPos);
				transform.LookAt(worldPos);
				
			}
			
			if (viewMode == 0) {
				if (camera != null) {
					// The field of view goes from 25 to 11 as dist1 rises.
					camera.fieldOfView = 25-14*dist1;
				}
				transform.LookAt(mposLookAt);
			}
			if (viewMode == 2) {
				if (camera != null) {
					// The field of view goes from 25 to 5.
					camera.fieldOfView = 25-20*dist1;
				}
				transform.LookAt(mpos);
			}
			if (viewMode == 3) {
				if (camera != null) {
					camera.fieldOfView = 25;
				}
				transform.LookAt(mpos);
				
			}
			if (viewMode == 4) {
				if (camera != null) {
					camera.fieldOfView = 25-14*dist1;
				}
				// A car aims at the object's pivot rather than lookAtPoint.
				if (ctx.mType == Context.M_CAR) {
					mposLookAt = ctx.mobj.transform.position;
				}
				transform.LookAt(mposLookAt);
				
			}
			} // if (ctx.mobj != null)
			
    }
}
