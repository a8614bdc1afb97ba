using UnityEngine;
using System.Linq;
public class SwipeControl : MonoBehaviour
{
	private GUITexture gui;
	private Rect guiInset;
	private Vector2 guiCenter;
	public bool normalize = false;   // normalized or not
	public Vector2 deadZone = Vector2.zero;
	public bool fixedStickPosition = true; // joystick visual position moves with the position
	public bool centerAtTouch = true; // moveMent is relative to the initial touch position

	public Vector2 position;  // stick position (x,y) -1 to 1
	public float startX;      // for fixed initial condition: relative offset
	public float startY;      // for fixed initial condition: relative offset
	public int stickMoveX = 150;  // visual stick max X move; in pixels
	public int stickMoveY = 150;  // visual stick max Y move; in pixels
	public bool lockX;
	public bool lockY;
	
	// touchzone is the active zone on the screen were touches are possible
	public Rect touchzoneRelPos = new Rect(0.5f, 0.5f, 1f, 1f);	// relative position (x,y) and size (width,height)of the touch zone on the screen
	private Rect touchzoneInset = new Rect(-100, -100, 200, 200);		// inset params
	public int touchzoneMaxMoveX = 200;	// stick max X movement relative to screen size
	public int touchzoneMaxMoveY = 200;	// stick max Y movement relative to screen size
	public bool centerX = true;		// stick is centered to the display if true
	public bool centerY = true;		// stick is centered to the display if true
	public float gravityX = 1f;	// pulls stick back to home if no touch is active
	public float gravityY = 1f;
	public float timeX = 2f;		// time in which the slick is pulled back to its pos
	public float timeY = 2f;		// time in which the slick is pulled back to its pos
	private int lastFingerId = -1;                  // fingure latching
	private float firstDeltaTime = 0.5f;            // workaround to compensate different Deltatime values at first call

	// debug methods
	private Vector2 positionLeft;                   // for debugging
	private Vector2 fingerDownPos = Vector2.zero;   // for debugging
	private float fingerDownTime = 0;               // finger down time for debugging
	
	public int xChannel = 1;
	public int yChannel = 2;
	
	private Vector3 tmpv3;
	private Rect tmprect;       // speed optimization:create temp. objects only once
	private Color tmpclr;
	
	private Controller ctl;
	private Context ctx;
	
	private Vector2 touchPos;
	private Vector2 touchOrigin;
	private Vector2 touchPosOld;
	private float flagX;
	private float flagY;
	private float time1x;
	private float time1y;
	private float swipeFlag;
	public float minSwipeLen = 0.05f;
	
        public enum Swipe
        {
                NONE,
                UP,
                DOWN, 
                RIGHT,
                LEFT,
        }

	public void Start()
	{
		gui = (GUITexture)GetComponent( typeof(GUITexture) );
		if( gui != null ) {
			guiInset = gui.pixelInset;
		}

		// calculate absolute GUI position (screen pos) from the GUI rel. pos.
		// modify GUI position spot
		tmprect = guiInset;
		tmprect.x = transform.position.x * Screen.width + guiInset.x;
		tmprect.y = transform.position.y * Screen.height + guiInset.y;
		if( gui != null ) {
			gui.pixelInset = tmprect;
		}
		
		touchzoneMaxMoveX = Screen.width/2;
		touchzoneMaxMoveY = Screen.height;
		
		// calculate screen position from the rel pos
		guiCenter.x = transform.position.x * Screen.width;
		guiCenter.y = transform.position.y * Screen.height;
		
		// reset transform position ... we use screen coords for control elements
		transform.position = transform.position * 0.0f;
		
		// set touchzone to absolute coords
		touchzoneInset.width = touchzoneRelPos.width * Screen.width;
		touchzoneInset.height = touchzoneRelPos.height * Screen.height;
		touchzoneInset.x = ( touchzoneRelPos.x * Screen.width ) - touchzoneInset.width/2;
		touchzoneInset.y = ( touchzoneRelPos.y * Screen.height ) - touchzoneInset.height/2;
		// if in fixedJoystick mode, reset the stick to the initial position
		if (centerX) {
			position.x = 0;
		} else {
			position.x = startX;
		}
		if (centerY) {
			position.y = 0;
		} else {
			position.y = startY;
		}
		// apply the gettings to the GUI element
		if( gui != null ) {
			gui.pixelInset = tmprect;
		}
	}

        public void Disable()
        {
                gameObject.active = false;
        }

        public void InitJoystick()
        {
                if (centerX) {
                        position.x = 0;
                } else {
                        position.x = startX;
                }
                if (centerY) {
                        position.y = 0;
                } else {
                        position.y = startY;
                }
        }

        // Reset the joystick position to the center
        public void ResetJoystick()
        {
		swipeFlag = 0;
		// release the finger control and set the joystick back to the default position

		if (centerX) {
			position.x = 0;
		} else {
		}
		if (centerY) {
			position.y = 0;
		} else {
		}

		// reset guiTexture pos
		tmprect = guiInset;			// reset to default pos
		tmprect.x = guiCenter.x + position.x * stickMoveX + guiInset.x;
		tmprect.y = guiCenter.y + position.y * stickMoveY + guiInset.y;
		if( gui != null ) {
			gui.pixelInset = tmprect;
		}
		if( centerX ) {
		}
		if( centerY ) {
		}
		lastFingerId = -1;
		positionLeft = position;	// for debugging
		fingerDownPos = Vector2.zero;	// for debugging
		}

	public bool IsFingerDown()
	{
		return lastFingerId != -1;
	}

	public void LatchedFinger( int fingerId )
	{
		// if another joystick has latched the finger, then we must release it
		if( lastFingerId == fingerId ) {
			ResetJoystick();
		}
	}
	
	public void Update1()
	{
	}
	
	public void Update()
	{
		ctx = Context.getContext();
		if (ctx == null)
			return;
		if (ctx.ctl == null)
			return;
		if (ctx.ctl.isLocked())
			return;
	        if (ctx.getGX() == null)
	                return;
        	ctx.getGX().setSwipeControl( this );

		int cnt = Input.touchCount;
		bool fingerFound = false;
		for (int i = 0; i < cnt; i++) {
			Touch t = Input.GetTouch(i);
			if (t.fingerId == lastFingerId)
				fingerFound = true;	
		}
		if( fingerFound == false) {
			// the finger was released, so reset
			ResetJoystick();    
		}
		for (int i = 0; i < cnt; i++) {
			Touch t = Input.GetTouch(i);
			touchPos = t.position;
			if (lastFingerId == -1) {
				lastFingerId = t.fingerId;
				touchOrigin.x = t.position.x;
				touchOrigin.y = t.position.y;
			}
			// get the finger pos for that finger (i)
			if (lastFingerId == t.fingerId) {
				position.x = (touchPos.x - touchOrigin.x)/Screen.width;
				position.y = (touchPos.y - touchOrigin.y)/Screen.height;
				touchPosOld.x = touchPos.x;
				touchPosOld.y = touchPos.y;
			}
		}
		// clip stick pos
		if( position.x > 1.0f ) {
			position.x = 1.0f;
		}
		if( position.x < -1.0f ) {
			position.x = -1.0f;
		}
		if( position.y > 1.0f ) {
			position.y = 1.0f;
		}
		if( position.y < -1.0f ) {
			position.y = -1.0f;
		}
		
		// Compare the absolute value to the deadZone and normalize, eventually
		// this is used in an example where the aim is controlled by the analog stick
		float absoluteX = Mathf.Abs (position.x);
		float absoluteY = Mathf.Abs (position.y);

		if (absoluteX < deadZone.x) {
			// Report the joystick as being at the center if it is within the dead zone
			position.x = 0;        
		} else if (normalize) {
			// Rescale the output after taking the dead zone into account
			position.x = Mathf.Sign (position.x) * (absoluteX - deadZone.x) / (1 - deadZone.x);
		}

		if (absoluteY < deadZone.y) {
			// Report the joystick as being at the center if it is within the dead zone
			position.y = 0;
		} else if (normalize) {
			// Rescale the output after taking the dead zone into account
			position.y = Mathf.Sign (position.y) * (absoluteY - deadZone.y) / (1 - deadZone.y);
		}
}
	
	public int getSwipe() {
		if (swipeFlag==1) return (int)Swipe.NONE;
		int ret = (int)Swipe.NONE;
	        if (position.x == 0.0 && position.y == 0.0)
        	        return (int)Swipe.NONE;
		if(Mathf.Abs(position.x) > Mathf.Abs(position.y) ) {
			if(Mathf.Abs(position.x) > minSwipeLen) {
				if(position.x > 0)
					ret = (int)Swipe.RIGHT;
				else
					ret = (int)Swipe.LEFT;
			}
		}
		else {
			if(Mathf.Abs(position.y) > minSwipeLen) {
				if(position.y > 0)
					ret = (int)Swipe.UP;
				else
					ret = (int)Swipe.DOWN;
			}
		}
		if(ret != (int)Swipe.NONE){
			swipeFlag = 1;
			return ret;
                }
		return ret;
	}
}
