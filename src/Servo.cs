/*
 * Rotates this transform to follow one control channel, scaled to a maximum angle chosen by skill
 * level. The Start method sets the angle, and Update applies it each frame as an absolute local
 * rotation.
 */
using UnityEngine;


public class Servo : MonoBehaviour {
	
	Context ctx;
	
	public int channel = 1;
	
	public bool reverse;
	
	public float angle = 30;
	
	public Vector3 rotAxis = new Vector3(0, 0, 1);
	
	float deflection;

    public bool visual;

    // Use this for initialization
    void Start () {
		ctx = Context.getContext();

        // Skill levels 1 to 3 set the angle. Visual servos get 20, 30 and 45 degrees. Other servos
        // get 2, 4 and 8 on channel 1, and double those on other channels. Any other skill level
        // keeps the inspector angle.
        if(ctx.curSkill == 1){ 
            if(visual){
                angle = 20;
            }
            else{
                if(channel == 1)angle = 2;
                else angle = 4;
            }
        }

        if(ctx.curSkill == 2){ 
            if(visual){
                angle = 30;
            }
            else{
                if(channel == 1)angle = 4;
                else angle = 8;
            }
        }


        if(ctx.curSkill == 3){ 
            if(visual){
                angle = 45;
            }
            else{
                if(channel == 1)angle = 8;
                else angle = 16;
            }
        }       
       
	}
	
	// Update is called once per frame
	void Update () {

		if(ctx == null) return;
		if(ctx.ctl == null) return;
		
		deflection = ctx.ctl.getAxis(channel);
		if(reverse){
			deflection = -deflection;
		}
		
		// With an axis of 0.5 and an angle of 8, the servo turns 4 degrees.
		deflection = deflection*angle;
		
		// rotAxis weights each Euler component separately and is not normalised. Setting
		// localRotation outright replaces any rest rotation the object had.
		this.transform.localRotation = Quaternion.Euler(rotAxis.x*deflection, rotAxis.y*deflection, rotAxis.z*deflection);
	}
}
