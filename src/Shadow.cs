/*
 * Keeps a shadow object under this object each frame. With useProj equal to 1 it is a BSProj1
 * projector held 10 units above; otherwise it is a flat Shadow1 plane at ctx.groundLevel plus
 * shift that shrinks with height.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {

	public GameObject shadow;
	public float height = 10.0f ;
	public float scale = 1.0f ;
	
	private float scale1 ;
	private float scale2 ;
	
	public static float shift = 0.1f ;
	
	private Context ctx ;
	
	/// <summary>
	/// Static, so one setting applies to every Shadow.
	/// </summary>
	public static float useProj ;

	// Use this for initialization
	void Start () {
 
		if (useProj == 1.0f)
		{
			// create a shadow projector from resources
			shadow = (GameObject)Instantiate(Resources.Load("BSProj1"));
			shadow.name = gameObject.name+"Shadow";
			ctx = Context.getContext();

			return ;
		}
		
		// create a shadow plane from resources
		shadow = (GameObject)Instantiate(Resources.Load("Shadow1"));
		shadow.name = gameObject.name+"Shadow";
		scale1 = 0.15f*scale ;
		
		ctx = Context.getContext();
	}
	
	// Update is called once per frame
	void Update () {
	
		if (shadow == null)
		{
			return ;
		}
		
		if (useProj == 1.0f)
		{
			shadow.transform.position = new Vector3(transform.position.x, transform.position.y+10, transform.position.z);
			return ;
		}
		shadow.transform.position = new Vector3(transform.position.x, ctx.groundLevel+shift, transform.position.z);
		
		float sh = gameObject.transform.position.y ;
		if (sh > height)
		{
			sh = height ;
		}
		if (sh < 0)
		{
			sh = 0 ;
		}
		// Example with height 10, scale 1 and y = 4: (10 - 4) / 10 = 0.6, and times 0.15 this
		// gives 0.09. At y of 9 or more, the 0.1 floor gives 0.015.
		scale2 = height - sh ;
		scale2 = scale2 / height ;
		if (scale2 < 0.1f)
		{
			scale2 = 0.1f ;
		}
		scale2 = scale1 * scale2 ;
		shadow.transform.localScale = new Vector3(scale2, 0.0f, scale2) ;
	}
}
