/*
 * Steers the model toward a target heading on the horizontal plane each physics step, and drives
 * channels on the shared Controller (ctx.ctl) and on WorldControl from the result. FixedUpdate
 * finds the signed angle between the horizontal velocity and toDir, clamps and scales it, and
 * passes it through the PID object. Depending on the game context's control source, that value
 * goes to Controller axis 1 or to WorldControl.ctl. Swipes read in CheckSwipe turn the heading in
 * rotStep-degree steps or restart timed ramps on axes 6 and 7, and device tilt adds a heading
 * offset. setCurrentDir records the model's facing as the heading used under control source 3.
 */
using UnityEngine;


public class AutoPilot : MonoBehaviour {

   private Context ctx;

   private Vector3  dir;
   /// <summary>
   /// Target heading. FixedUpdate reads it for the angle and then rebuilds it under control sources
   /// 1 and 3, so a value from setToDir lasts only one step there.
   /// </summary>
   private Vector3 toDir = new Vector3(1.0f, 0.0f, 0.0f);
   private Vector3 toDir1 = new Vector3(1.0f, 0.0f, 0.0f);
   private Vector3 xDir = new Vector3(1.0f, 0.0f, 0.0f);
   private PIDController pid = new PIDController();
   private float dirAngle = 0.0f;
   private float tilt;
   private float tiltTurn = 0.0f;
   private float flyTime = 0.0f;
   private float diveTime = 0.0f;
   /// <summary>
   /// Full lengths of the up and down ramps. They are in seconds because the timers count down by
   /// fixedDeltaTime.
   /// </summary>
   private float flyTime1 = 1.0f;
   private float diveTime1 = 1.0f;
   private int i;
   private Quaternion rot;
   private int rotStep = 90;
   private float toDirAngle;
   /// <summary>
   /// Count of swipe steps away from xDir, with no bound. For example, -5 gives -450 degrees, which
   /// Quaternion.Euler wraps.
   /// </summary>
   private int dirInd = 0;
   public  float controlOn = 0.0f;
   /// <summary>
   /// Under control source 3 this is held at 20 while controlOn is 1. It counts down once controlOn
   /// drops, and 0 means the heading has been captured and steering output is enabled.
   /// </summary>
   private float resumeCountdown = 0.0f;
   private int setDirCount;
	
	void Start () {
	   ctx = Context.getContext();
	   Debug.Log("autoPilot start");
	}

	void FixedUpdate(){
	                  
	   if(ctx == null) { return; }
	   if(ctx.ctl == null) { return; }
	   if(ctx.getGX() == null) { return; }
	   if(ctx.getGX().getWorldControl() == null) { return; }

	   if(ctx.getGX().getSwipeControl() == null) { return; }
	   if(ctx.getGX().getControlSource() == 3){
		   if(controlOn == 1.0f){
		      resumeCountdown = 20.0f;
		   }else{
		      // This check runs before the decrement, so after release 20 counts down to 1 over 19
		      // steps, and the 20th step captures the heading and sets 0.
		      if(resumeCountdown == 1.0f){ setCurrentDir(); resumeCountdown = 0.0f; }
		      if(resumeCountdown > 1.0f){ resumeCountdown = resumeCountdown - 1; }
		   }
	   }	                  

	   // Registers itself with WorldControl on every step.
	   ctx.getGX().getWorldControl().setAutoPilot(this);
	   
	   dir = ctx.model.rigidbody.velocity;
	   // Below a speed of 1 the step ends here, so neither the ramps nor the swipes are processed.
	   if(dir.magnitude < 1.0f){ return; }

	   dir.y = 0;
	   dir.Normalize();

	   dirAngle = Vector3.Angle(dir, toDir);
	   // Vector3.Angle is unsigned (0..180), so the sign is taken from the cross product. For dir
	   // (1,0,0) and toDir (0,0,1) the cross y is -1, which gives -90.
	   if(Vector3.Cross(dir, toDir).y < 0.0){ dirAngle = -dirAngle; }
	   
	   float ailY = dirAngle;
	   if(ailY > 30.0f){ ailY = 30.0f; }
	   if(ailY < -30.0f){ ailY = -30.0f; }
	   // Clamped to ±30 degrees, then scaled to -1..1. For example, -90 becomes -1 and 15 becomes
	   // 0.5.
	   ailY = ailY / 30.0f;

       float rudVal = pid.updatePID1(ailY, ailY); //kp, kd

       //vr autorotation
	   Vector3 acc = Input.acceleration;
	   if(ctx.getGX().getControlSource() == 2){
		  // Controller.setAxis clamps this to ±1, so any acc.y beyond about ±0.67 saturates.
		  ctx.ctl.setAxis(1, -1.5f * acc.y);
	   }

	   if(ctx.getGX().getControlSource() == 1){
	       ctx.ctl.setAxis(1, rudVal);
	   }
       // WorldControl gets the steering value only under source 3 after the countdown has
       // finished. In every other case it gets 0.
       if(ctx.getGX().getControlSource() == 3 && resumeCountdown == 0.0f){
			ctx.getGX().getWorldControl().ctl = rudVal;
	   }else{
	   	    ctx.getGX().getWorldControl().ctl = 0.0f;
	   }
	   tilt = -acc.y; 
	   if(tilt > 1.0f){ tilt = 1.0f; }
	   if(tilt < -1.0f){ tilt = -1.0f; }
	   // Tilt is clamped to ±1 and becomes up to ±100 degrees of heading offset. Source 3 below
	   // uses a fifth of that, up to ±20.
	   tiltTurn = tilt * 100.0f;

	   if(ctx.getGX().getControlSource() == 1){
	     // For example, dirInd 1 with tilt 0.5 gives 90 + 50 = 140 degrees.
	     rot = Quaternion.Euler(0.0f, rotStep * dirInd + tiltTurn, 0.0f);
	     toDir = rot * xDir;
	     toDir.Normalize();
	   }	   

	   if(ctx.getGX().getControlSource() == 3){
	     // The angle is negated because setCurrentDir measures it from toDir1 toward xDir, the
	     // reverse of the order used here.
	     rot = Quaternion.Euler(0.0f, -toDirAngle + tiltTurn * 0.2f, 0.0f);
	     toDir = rot * xDir;
	     toDir.Normalize();
	   }	   

       float halfTime,ramp;
	   halfTime = flyTime1/2.0f;
	   flyTime = flyTime - Time.fixedDeltaTime;
	   if(flyTime > halfTime){
	       ctx.ctl.setAxis(6, 0.4f);
	   }else
	   if(flyTime > 0){
		   // Below half time the ramp falls from 0 to -1. For example, with flyTime1 1 and flyTime
		   // 0.25 it is 0.25/0.5 - 1 = -0.5. Above half the value is 0.4, and after expiry it is
		   // -1.
		   ramp = flyTime / halfTime - 1.0f;
	       ctx.ctl.setAxis(6, ramp);
	   }else{
	       ctx.ctl.setAxis(6, -1.0f);
	   }

	   halfTime = diveTime1 * 0.5f;
	   diveTime = diveTime - Time.fixedDeltaTime;
	   if(diveTime > halfTime){
	       ctx.ctl.setAxis(7, 1.0f);
	       ctx.ctl.setAxis(2, 0.1f);
	   }else
	   if(diveTime > 0){
		   // This runs from 1 at half time down to -1 at zero, so 0.25 of 1 gives 0. Axis 2 keeps
		   // the 0.1 from the first half until expiry resets it to 0.
		   ramp = diveTime / halfTime * 2.0f - 1.0f;
	       ctx.ctl.setAxis(7, ramp);
	   }else{
	       ctx.ctl.setAxis(7, -1.0f);
	       ctx.ctl.setAxis(2, 0.0f);
	   }
	   
       if(ctx.getGX().getControlSource() == 1){
          // Swipes are consumed only under control source 1.
          CheckSwipe();
       }
	}
//------------------------------------------
	public void setCurrentDir()
	{
	   // Takes the model's local forward axis in world space, drops its vertical part and
	   // normalizes it again, so toDir1 is a unit vector on the horizontal plane.
	   Vector3 td = ctx.model.transform.TransformDirection(new Vector3(0.0f, 0.0f, 1.0f));
	   td.Normalize();
	   td.y = 0;
	   td.Normalize();
	   toDir1 = td;
	   toDirAngle = Vector3.Angle(toDir1, xDir);
	   if(Vector3.Cross(toDir1, xDir).y < 0.0){ toDirAngle = -toDirAngle; }
	   Debug.Log("to dir angle=" + toDirAngle + " current dir1=" + toDir1 + "        k=" + setDirCount);
	   // Counts calls only for the log line above.
	   setDirCount = setDirCount + 1;
	}
//-------------------------------------------
	public void setToDir(Vector3 tdir)
	{
	   toDir = tdir;
	}
//-------------------------------------------
	private void CheckSwipe()
	{
       int swCode = ctx.getGX().getSwipeControl().getSwipe();
       if(swCode != (int)SwipeControl.Swipe.NONE){
	     Debug.Log("get swipe=" + swCode);
	   }
	   // Each swipe code is handled at most once per step. A repeated UP or DOWN restarts its
	   // timer from full.
	   if(swCode == (int)SwipeControl.Swipe.NONE) return;

	   if(swCode == (int)SwipeControl.Swipe.LEFT){
	   	  dirInd = dirInd - 1;
	      // Left and right rebuild toDir at once without the tilt offset, which the next
	      // FixedUpdate adds back under source 1.
	      rot = Quaternion.Euler(0.0f, rotStep * dirInd, 0.0f);
	      toDir = rot * xDir;
	      toDir.Normalize();
	   }       

	   if(swCode == (int)SwipeControl.Swipe.RIGHT){
	   	  dirInd = dirInd + 1;
	      rot = Quaternion.Euler(0.0f, rotStep * dirInd, 0.0f);
	      toDir = rot * xDir;
	      toDir.Normalize();
	   }       

	   if(swCode == (int)SwipeControl.Swipe.UP){
	   	  flyTime = flyTime1;
	   }
	   
	   if(swCode == (int)SwipeControl.Swipe.DOWN){
	   	  diveTime = diveTime1;
	   }
	}
}
