/*
 * Turns a finger drag inside a screen zone into a two-axis stick position in [-1,1] and writes it
 * to controller channels of the shared Context. Start converts the GUITexture's placement to
 * pixels, sizes the drag range from the screen height and physical diagonal, and builds the touch
 * zone rectangle. Each Update finds the finger that owns the stick and derives the position from
 * its offset to an origin, moving that origin up to the finger when it heads back toward it. It
 * then moves the knob texture and applies the dead zone, normalization and axis locks. Last, it
 * routes the values by demo mode and control source. When the owning finger lifts, ResetJoystick
 * releases the stick and recentres the axes.
 */
using UnityEngine;


public class Boundary {
	public Vector2 min = new Vector2(0,0);	
	public Vector2 max = new Vector2(0,0);	
}

public class Joystick : MonoBehaviour {
	/// <summary>
	/// Per-axis threshold in stick units; any magnitude below it reads as 0.
	/// </summary>
	public Vector2 deadZone = new Vector2(0,0);
	public bool fixedStickPosition = true;
	public bool centerAtTouch = true;
	public int stickMoveX = 150;
	public int stickMoveY = 150;
	/// <summary>
	/// Gives the zone's centre (x, y) and size (width, height) as fractions of the screen; Start
	/// converts them to the pixel rectangle touchzoneInset.
	/// </summary>
	public Rect touchzoneRelPos = new Rect(0.25f, 1, 0.5f,1);
	private Rect touchzoneInset = new Rect(-100.0f, -100.0f, 200.0f, 200.0f);
	public int touchzoneMaxMoveX = 200;
	public int touchzoneMaxMoveY = 200;
	public bool normalize = false;
	public Vector2 position;
	public bool centerX = true;
	public bool centerY = true;
	public float startY = -1.0f;
	public float startX = 0.0f;
	public float gravityX = 1f;
	public float gravityY = 1f;
	public float timeX = 2.0f;
	public float timeY = 2.0f;
	public bool lockX;
	public bool lockY;
	
 	private Vector2 positionLeft;
 	private Vector2 fingerDownPos;
	private float fingerDownTime;
	/// <summary>
	/// A value of -1 means no finger owns the stick; IsFingerDown tests for this.
	/// </summary>
	private int lastFingerId = -1;
	private float firstDeltaTime = 0.5f;
	
	private GUITexture gui;
	private Rect guiInset;
	private Vector2 guiCenter;
	
	private Vector3 tmpv3;
	private Rect tmprect;
	private Color tmpclr;
	private Controller ctl;
	private Context ctx;
	
	/// <summary>
	/// These channel numbers are passed to setAxis. Channel 1 on x gets the world-control roll
	/// offset, and channels 4 and 3 get extra writes when the control source is positive.
	/// </summary>
	public int xChannel = 1;
	public int yChannel = 2;
	
	private float one1 = 0;
	private AutoPilot ap;
	private Vector2 touchPos;
	private Vector2 touchOrigin;
	private Vector2 touchPosOld;
	private float flagX;
	private float flagY;
	private float time1x;
	private float time1y;
	private float myTouch;
	
	public void Start () {
		gui = (GUITexture) GetComponent(typeof(GUITexture));
		if (gui != null) {
			guiInset = gui.pixelInset;
		}
		tmprect = guiInset; 
		// The transform position is read as screen fractions and added to the inset in pixels. The
		// transform is then zeroed so that the inset alone places the knob, and guiCenter keeps
		// the knob's pixel centre.
		tmprect.x = transform.position.x * Screen.width + guiInset.x;
		tmprect.y = transform.position.y * Screen.height + guiInset.y;
		gui.pixelInset = tmprect;
		guiCenter.x = transform.position.x * Screen.width;
		guiCenter.y = transform.position.y * Screen.height;
		transform.position = transform.position * 0;
		
		// Screens under 6 inches on the diagonal use half the height as drag range, larger ones
		// 0.3. At a height of 1080 and a share of 0.3, the range is 324 and stickMoveX is
		// (324/2)*0.8, which truncates to 129.
		float moveShare = 0.4f;
		if(getDiagSize() < 6) {
			moveShare = 0.5f;
		}
		else {
			moveShare = 0.3f;
		}
		touchzoneMaxMoveX = (int)(Screen.height * moveShare);
		touchzoneMaxMoveY = (int)(Screen.height * moveShare);
		stickMoveX = (int)((touchzoneMaxMoveX/2) * 0.8f);
		stickMoveY = (int)((touchzoneMaxMoveY/2) * 0.8f);

		// With the defaults on a 1000x600 screen, the zone is x 0, y 300, width 500, height 600.
		touchzoneInset.width = touchzoneRelPos.width * Screen.width;
		touchzoneInset.height = touchzoneRelPos.height * Screen.height;
		touchzoneInset.x = touchzoneRelPos.x * Screen.width - touchzoneInset.width/2;
		touchzoneInset.y = touchzoneRelPos.y * Screen.height - touchzoneInset.height/2;
	
		if(centerX) {
			position.x = 0;
		}
		else {
			position.x = startX;
		}
		
		if(centerY) {
			position.y = 0;
		}
		else {
			position.y = startY;
		}
		
		gui.pixelInset = tmprect;
	}
	
	/// <summary>
	/// Computes the diagonal in inches. Without a dpi value, or below 4 inches, it reports 4. For
	/// example, 1920x1080 at 400 dpi gives about 5.5.
	/// </summary>
	public float getDiagSize() {
		if(Screen.dpi <= 0) {
			return 4.0f;
		}
		float widthInches = Screen.width / Screen.dpi;
		float heightInches = Screen.height / Screen.dpi;
		float diagonal = Mathf.Sqrt(Mathf.Pow(widthInches,2) + Mathf.Pow(heightInches,2));
		if(diagonal < 4.0f) {
			return 4.0f;
		}
		return diagonal;
	}
		
		
	public void Disable() {
		gameObject.active = false;
 	}

	/// <summary>
	/// Sets the axes to centre or to their start values without touching the finger or the texture.
	/// </summary>
	public void InitJoystick() {
		if(centerX) {
			position.x = 0;
		}
		else {
			position.x = startX;
		}
		
		if(centerY) {
			position.y = 0;
		}
		else {
			position.y = startY;
		}
	}
	
	/// <summary>
	/// Recentres only the axes flagged for centring and leaves the others at their last value. It
	/// then moves the knob to match, releases the finger and stores the position in positionLeft,
	/// so the next drag is added to it.
	/// </summary>
	public void ResetJoystick() {
		if(centerX) {
			position.x = 0;
		}
		
		if(centerY) {
			position.y = 0;
		}

		tmprect = guiInset;
		tmprect.x = guiCenter.x + position.x * stickMoveX + guiInset.x;
		tmprect.y = guiCenter.y + position.y * stickMoveY + guiInset.y;
		if(gui != null) {
			gui.pixelInset = tmprect;
		}
		
		lastFingerId = -1;
		positionLeft = position;
		fingerDownPos = new Vector2 (0,0);
	}
 
 	public bool IsFingerDown() {
		return (lastFingerId != -1);
	}
	
	/// <summary>
	/// Resets only if the given finger currently owns the stick.
	/// </summary>
	public void LatchedFinger(int fingerId) {
		if (lastFingerId == fingerId)
			ResetJoystick();
	}
	
	public void Update1() {
	}
 
 	public void Update() {
		ctx = Context.getContext();
		if(ctx == null) {
			return;
		}
		if(ctx.ctl == null) {
			return;
		}
		
	
		if(ctx.ctl.isLocked()) {
			return;
		}
		
		// Set to 1 once the owning finger is handled this frame; later it drives the autopilot's
		// controlOn.
		myTouch = 0.0f;
		int count = Input.touchCount;
		
		bool touchFlag = false;
		// If the owning finger is no longer among the touches, it was lifted and the stick resets.
		// This also runs on each idle frame, which keeps an unused stick centred.
		for(int i = 0; i < count; i++) {
			Touch curTouch1 = Input.GetTouch(i);
			if(curTouch1.fingerId == lastFingerId) {
				touchFlag = true;
			}
		}
		if(touchFlag == false) {
			time1x = 0.0f;
			time1y = 0.0f;
			ResetJoystick();
		}
		
		
		touchPos = guiCenter;
		for(int i = 0; i < count; i++) {
			Touch curTouch = Input.GetTouch(i);
			touchPos = curTouch.position;
			
			if(touchzoneInset.Contains(curTouch.position)) {
				
				// The first touch in the zone claims a free stick. The origin is the knob centre
				// for a fixed stick and the touch point otherwise.
				if(lastFingerId == -1) {
					lastFingerId = curTouch.fingerId;
					
					if(fixedStickPosition) {
						touchOrigin.x = guiCenter.x;
						touchOrigin.y = guiCenter.y;
					}
					else {
						touchOrigin.x = curTouch.position.x;
						touchOrigin.y = curTouch.position.y;
					}

					time1x = 0.0f;
					time1y = 0.0f;
			
				}
			}
			if(lastFingerId == curTouch.fingerId)
			{
				touchPos.x = Mathf.Clamp(touchPos.x , touchOrigin.x - touchzoneMaxMoveX, touchOrigin.x + touchzoneMaxMoveX);
				touchPos.y = Mathf.Clamp(touchPos.y , touchOrigin.y - touchzoneMaxMoveY, touchOrigin.y + touchzoneMaxMoveY);
				
				
				// The offset is divided by half the maximum move, so the stick reaches ±1 at half
				// range; with a range of 324, a finger 81 px right of the origin gives 81/162 =
				// 0.5, plus positionLeft.
				position.x = (touchPos.x - touchOrigin.x) / (touchzoneMaxMoveX * 0.5f) + positionLeft.x ;
				position.y = (touchPos.y - touchOrigin.y) / (touchzoneMaxMoveY * 0.5f) + positionLeft.y ;
				
				time1x = time1x + Time.deltaTime;
				if(time1x > timeX) {
					time1x = time1x;
				}
				
				time1y = time1y + Time.deltaTime;
				if(time1y > timeY) {
					time1y = time1y;
				}
				
				
				flagX = 0;
				flagY = 0;
				
				//for touch dead zone - prohibits drift
				float deadx = 0;
				
				
				// if previous position is > current position, flag to move center stick
				if(touchPosOld.x > touchPos.x + deadx && touchPos.x >= touchOrigin.x){
					flagX = 1;
				}
		
				// if previous position is < current position, flag to move center stick
				if(touchPosOld.x < touchPos.x - deadx && touchPos.x <= touchOrigin.x) {
					flagX = 1;
				}
				
				// if previous position is > current position, flag to move center stick
				if(touchPosOld.y > touchPos.y + deadx && touchPos.y >= touchOrigin.y){
					flagY = 1;
				}
		
				// if previous position is < current position, flag to move center stick
				if(touchPosOld.y < touchPos.y - deadx && touchPos.y <= touchOrigin.y) {
					flagY = 1;
				}
				
				
				
				// if previous touch is > current touch, they swept past a zero point and center stick
				if(timeX > 0 && flagX == 1) {
					touchOrigin.x = touchPos.x;
					touchPosOld.x = touchPos.x;
				}
				
				// if previous touch is > current touch, they swept past a zero point and center stick
				if(timeY > 0 && flagY == 1) {
					touchOrigin.y = touchPos.y;
					touchPosOld.y = touchPos.y;
				}
				
				touchPosOld.x = touchPos.x; //previous position for next update
				touchPosOld.y = touchPos.y; //previous position for next update
				
				
				tmprect = gui.pixelInset;
				
				// Clamps before the knob is placed, so the texture stays within stickMove pixels
				// of guiCenter.
				if(position.x > 1) {
					position.x = 1;
				}
				if(position.x < -1) {
					position.x = -1;
				}
				
				if(position.y > 1) {
					position.y = 1;
				}
				if(position.y < -1) {
					position.y = -1;
				}
				
				
				tmprect.x = guiCenter.x + position.x * stickMoveX + guiInset.x;
				tmprect.y = guiCenter.y + position.y * stickMoveY + guiInset.y;
				gui.pixelInset = tmprect;
				
				myTouch = 1.0f;
			} 
			
			
			
		}
		
		
		//dead zone
		if(position.x > 1) {
			position.x = 1;
		}
		if(position.x < -1) {
			position.x = -1;
		}
		
		if(position.y > 1) {
			position.y = 1;
		}
		if(position.y < -1) {
			position.y = -1;
		}
			
		float xAbs = Mathf.Abs(position.x);
		float yAbs = Mathf.Abs(position.y);
		// With normalize on, the rest of the range is stretched to start at 0; with a dead zone of
		// 0.2, a magnitude of 0.6 becomes (0.6-0.2)/0.8 = 0.5.
		if(xAbs < deadZone.x) {
			position.x = 0;
		}
		else if(normalize) {
			position.x = Mathf.Sign(position.x) * (xAbs - deadZone.x) / (1 - deadZone.x);
		}
		if(yAbs < deadZone.y) {
			position.y = 0;
		}
		else if(normalize) {
			position.y = Mathf.Sign(position.y) * (yAbs - deadZone.y) / (1 - deadZone.y);
		}
		
		
		if(lockX) {
			position.x = 0;
		}
		if(lockY) {
			position.y = 0;
		}
		
		float xOffset = 0.0f;
		float yOffset = 0.0f;
		// Demo mode writes both channels directly. Otherwise, source 0 writes them directly, and
		// source 3 adds the world-control offset on channel 1 and turns autopilot control on only
		// while a finger is down.
		if(ctx.demoMode == 1) {
			if(ctx != null && ctx.ctl != null) {
				ctx.ctl.setAxis(xChannel, position.x);
				ctx.ctl.setAxis(yChannel, position.y);
			}
		}
		else {
			
			if(ctx.getGX().getControlSource() == 0.0f) {
				if(ctx != null && ctx.ctl != null) {
					ctx.ctl.setAxis(xChannel,position.x);
					ctx.ctl.setAxis(yChannel,position.y);
				}
			}
			
			
			//aerobatics with ailerons and rudder combined
			if(ctx.getGX().getControlSource() == 3.0f) {
				if(ctx != null && ctx.ctl != null) {
					if(xChannel == 1) {
						if(ctx.getGX().getWorldControl() != null) {//ailerons and rudder combined
							xOffset = ctx.getGX().getWorldControl().ctl;  
						}
					}
						
					ctx.ctl.setAxis(xChannel,position.x + xOffset);
					ctx.ctl.setAxis(yChannel,position.y + yOffset);
						
					if(ctx.getGX().getWorldControl() != null && ctx.getGX().getWorldControl().getAutoPilot() != null && xChannel == 1) {//only roll
						if(myTouch == 1.0f) {
							ctx.getGX().getWorldControl().getAutoPilot().controlOn = 1.0f;
						}
						else {
							ctx.getGX().getWorldControl().getAutoPilot().controlOn = 0.0f;
						}
					}
				}
			}
			
			// For any positive source, x is written only to channel 4 and y only to channel 3.
			if(ctx.getGX().getControlSource() > 0.0f) {
				if(ctx != null && ctx.ctl != null) {
					if(xChannel == 4) {
						ctx.ctl.setAxis(xChannel, position.x);	
					}
					
					if(yChannel == 3) {
						ctx.ctl.setAxis(yChannel, position.y);	
					}
				}
			}
		}
 	}
}
