/*
 * Detects the player object passing through the tile this component is attached to, and moves that
 * tile's LGate and RGate children. Each Update, when WorldControl's current tile has this
 * GameObject's name, the mobj position is converted to tile-local space and reduced to one
 * coordinate across the gate. flagPos and flagNeg record which side band was entered first, and
 * leaving the ±1 band after both were seen latches triggerCount. getGateState reports the result
 * until clearGateState resets it. Gate children are found on first use, and their world positions
 * are cached so opening can drop them to local y -4 and closing can restore them.
 */
using UnityEngine;

public class GateControl : MonoBehaviour {

	GameObject       lGate;
	GameObject       rGate;
     
    private Vector3 rGatePos;  
    private Vector3 lGatePos;
    private float flagPos;
    private float flagNeg;
	private Context ctx; 
	private float triggerCount;
	  
	void Start () {
		triggerCount = 0;
		flagPos = 0;
		flagNeg = 0;
	}
	
//---------------------------------------
	void Update () {
		ctx = Context.getContext();
		if(ctx == null) {
			return;
		}
		
		WorldControl wc = ctx.getGX().wc;
		if(wc.curentTile == null) return;
		
		TileObject curTile = wc.curentTile;
		// Only the tile whose name matches this GameObject's name tracks the crossing.
		if(wc.curentTile.tile.name.CompareTo(this.gameObject.name) != 0) return;
	
		Vector3 pos = ctx.mobj.transform.position;
		Vector3 posl = curTile.tile.transform.worldToLocalMatrix.MultiplyPoint(pos);
		float  z = 0;
		// The coordinate is local z when the entry axis x is 1, and local x otherwise.
		if(curTile.getEntryAxis().x == 1){ posl.x = 0; z = posl.z; }else{ posl.z = 0; z = posl.x; }
		// Each flag is set once per pass: the side reached first gets 1 and the other gets 2. For
		// example, going from z -0.5 to 0.5 sets flagNeg 1 and then flagPos 2.
		if(z > 0 && z < 1 && flagPos == 0 ){ 
		   if(flagNeg == 0) flagPos = 1;
		   else flagPos = 2;
		}
		if(z < 0 && z > -1 && flagNeg == 0 ){ 
		   if(flagPos == 0) flagNeg = 1;
		   else flagNeg = 2;
		}
		// Both sides must have been seen, so touching one band and leaving never triggers. Once
		// set, the trigger holds until clearGateState.
		if(z > 1 || z < -1){
		   if(flagPos * flagNeg > 0 && triggerCount == 0) triggerCount = 1;
		}
		
	}
//------------------------------------------
    public float getGateState()
    {
       // Returns 2 for a crossing from the negative side and 1 for one from the positive side, and
       // 0 until triggered.
       if(triggerCount == 1){ return flagPos; }
       
       return 0;
    }
//------------------------------------------
    public void clearGateState()
    {
       triggerCount = 0;
       flagPos = 0;
       flagNeg = 0;
    }
//-------------------------------------------
   private void getGates()
   {
      Transform tr;
      if(lGate == null){
		  tr = transform.Find("TileObjects/LGate");
		  if(tr != null){
		    if(Context.debugFlag) Debug.Log("found lgate");
			  lGate = tr.gameObject; 
			  lGatePos = lGate.transform.position;
		  }else Debug.Log("not found");
      }
      
      if(rGate == null){
		  tr = transform.Find("TileObjects/RGate");
	      if(tr != null){
	        if(Context.debugFlag) Debug.Log("found rgate");
	        rGate = tr.gameObject;
	        rGatePos = rGate.transform.position;
	      }
   	  }  
  
   }
//-------------------------------------------
   public void rotRGate(float rotRDeg)
   {
   	  getGates();
   	  
   	  if(rGate == null) return;

	  if(rotRDeg == 0) return;
	  // Scaled by deltaTime, so rotRDeg acts as degrees per second when called every frame.
	  rGate.transform.Rotate(rotRDeg * Time.deltaTime, 0, 0);
   }
//-------------------------------------------
   public void openRGate()
   {
      getGates();
      if(rGate == null) return;

      if(Context.debugFlag) Debug.Log("----- Open RGate ------------");
      // The closed position is cached only while the gate isn't already lowered, so a repeated
      // open keeps the original.
      if(rGate.transform.localPosition.y != -4) rGatePos = rGate.transform.position;

      Vector3 lp = rGate.transform.localPosition;
      lp.y = -4;
      rGate.transform.localPosition = lp;
   }
//-------------------------------------------
   public void closeRGate()
   {
      getGates();
      if(rGate == null) return;
      
      // Restores the world position cached on open, or the one cached when the gate was first
      // found.
      rGate.transform.position = rGatePos;
   }   
//-------------------------------------------
   public void openLGate()
   {
      getGates(); 
      if(lGate == null) return;
      
      if(lGate.transform.localPosition.y != -4) lGatePos = lGate.transform.position;

      Vector3 lp = lGate.transform.localPosition;
      lp.y = -4;
      lGate.transform.localPosition = lp;

   }

//-------------------------------------------
   public void closeLGate()
   {
      getGates();
      if(lGate == null) return;
      
      lGate.transform.position = lGatePos;
   }
}
