using UnityEngine;
 
public class ShowFPS : MonoBehaviour
{	
	public float updateInterval = 0.5F;
	
	private float accum;   // FPS accumulated over the interval
	private int frames;  // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	
	public string t1 = "st321" ;
	
	void  Start ()
	{
		if (!GetComponent<GUIText>())
		{
			if (Context.debugFlag)
			{
				Debug.Log ("UtilityFramesPerSecond needs a GUIText component!");
			}
			enabled = false;
			return;
		}
		timeleft = updateInterval;  
	}
	
	void  Update ()
	{
		timeleft -= Time.deltaTime;
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits 
			float fps = accum/frames;
			GetComponent<GUIText>().text = System.String.Format("{0:F2} FPS",fps) ;
			
			if(fps < 10)
				GetComponent<GUIText>().material.color = Color.red;
			else 
				if(fps < 30)
					GetComponent<GUIText>().material.color = Color.yellow;
				else
					GetComponent<GUIText>().material.color = Color.white;
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
