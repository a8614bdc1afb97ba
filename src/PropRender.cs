/*
 * Spins a propeller mesh at a rate proportional to the model's rpm and fades its material alpha as
 * rpm rises. The root object's ModelContext supplies rpm, and the type field picks a preset of
 * speed and transparency values in Start.
 */
using UnityEngine;
using System;


public class PropRender : MonoBehaviour {
	
	public Vector3 rotVect = new Vector3(0, 1, 0);
	public float rotspd = 666;
	public float type;

	//dynamic regulation
	public float trim = 0.2f;
	public float tr0;
	public float tr1;
	public float tr2 = 1.0f;

	float t;
	float rot;

	Context ctx;
	ModelContext mctx;

	void Start () {
		ctx = Context.getContext();
		mctx = this.transform.root.gameObject.GetComponent<ModelContext>();
		// Types 1 to 3 replace the inspector values with presets. Any other type keeps them.
		if(type == 1){
			rotspd = 666;
			trim = 0.3f;
			tr0 = 1.0f;
			tr1 = 0.4f;
			tr2 = 0.1f;
		}
		if(type == 2){
			rotspd = 666;
			trim = 0.2f;
			tr0 = 0.0f;
			tr1 = 0.0f;
			tr2 = 0.0f;
		}
		if(type == 3){
			rotspd = 21;
			trim = 0.1f;
			tr0 = 0.0f;
			tr1 = 0.1f;
			tr2 = 0.2f;
		}
		
	}
	
	
	int i;
	
	// Update is called once per frame
	void Update () {
		
		if(mctx == null)return;
		
		
		// Rotation per frame scales with frame time, so spin speed does not depend on frame rate.
		rot = mctx.rpm*rotspd*Time.deltaTime;
		
		
		transform.RotateAroundLocal(rotVect, -rot);
		
		if(trim < 0)trim = 0;
		if(trim > 0.99f)trim = 0.99f;
		
		//adaptive opaque, 2-state model
		if(mctx.rpm <= trim)t = tr0;
		else{
			// Above the trim value, alpha moves linearly from tr1 to tr2. For type 1 (trim 0.3,
			// tr1 0.4, tr2 0.1) at rpm 0.65, t = 0.4 - 0.3*(0.35/0.7) = 0.25.
			t = tr1 + (tr2-tr1)*(mctx.rpm - trim)/(1-trim);
		}
		setTransp(t);
	}
	
	public void setTransp(float t){
		// Any failure, such as a missing MeshFilter or renderer, is swallowed, and the alpha stays
		// unchanged.
		try {
			MeshFilter mf;
			mf = this.gameObject.GetComponent<MeshFilter>();
			Color c = mf.renderer.material.color;
			c.a = t;
			mf.renderer.material.SetColor("_Color", c);
		}
		catch(Exception) {
		}
	}
}
