/*
 * Holds game-wide state behind plain getters and setters: game mode, control source, a show-sticks
 * flag, a GameObject, the SwipeControl, and the WorldControl in the public field wc. Nothing is
 * validated. Numbers start at 0 except controlShowSticks, which starts at 1, and references are
 * null until assigned.
 */
using UnityEngine;


public class GameContext {

	private float gameMode;
	/// <summary>
	/// Controller forces its ctrlMode to 2 whenever this is non-zero. AutoPilot branches on the
	/// values 1, 2 and 3.
	/// </summary>
	private float controlSource = 0;
	private GameObject watObject;
    private float controlShowSticks = 1.0f;
    
    private SwipeControl swipeControl;
	public  WorldControl wc;
        
	public GameContext()
	{
	    
	}
	
//------------------------------------------
	public float getGameMode()
	{
	   return gameMode;
	}
//------------------------------------------
	public void setGameMode(float f)
	{
	   gameMode = f;
	}
//------------------------------------------------
	public void setControlSource(float f)
	{
	   controlSource = f;
	}
//------------------------------------------------
	public float getControlSource()
	{
	   return controlSource;
	}
//------------------------------------------------
	public void setControlShowSticks(float f)
	{
	   controlShowSticks = f;
	}
//------------------------------------------------
	public float getControlShowStick()
	{
	   return controlShowSticks;
	}
//------------------------------------------------
	public GameObject getWatObject()
	{
	   return watObject;
	}
//------------------------------------------------
	public void setWatObject(GameObject f)
	{
	   watObject = f;
	}
//------------------------------------------------
	public SwipeControl getSwipeControl()
	{
	   return swipeControl;
	}
//------------------------------------------------
	public void setSwipeControl(SwipeControl f)
	{
	   swipeControl = f;
	}
	/// <summary>
	/// wc has no setter and is assigned directly. AutoPilot stops its step while this returns null.
	/// </summary>
	public WorldControl getWorldControl()
	{
	   return wc;
	}
}
