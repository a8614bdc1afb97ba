

/*
 * Copies four controller axes and two context values into properties on each fixed step. The
 * sticks are kept in two forms: the Direct copies have aileron and rudder negated, and the Net
 * copies are raw. The controller is captured once, at construction. If there is no controller at
 * that point, FixedUpdate returns at once and every property keeps its last value.
 */
using UnityEngine;


public class GamePadControl 
{
	
	/// <summary>
	/// Field initializers run before the constructor body, so ctx is already set when the
	/// constructor reads ctx.ctl.
	/// </summary>
	Context ctx = Context.getContext();
	Controller ctl;
	
	public GamePadControl()
	{
		if (ctx != null) ctl = ctx.ctl;
	}
	
	private float aelStickDirect_;
	public float aelStickDirect
	{
		get{return aelStickDirect_;}
		set{aelStickDirect_ = value;}
	}
	private float elevStickDirect_;
	public float elevStickDirect
	{
		get{return elevStickDirect_;}
		set{elevStickDirect_ = value;}
	}
	private float trotStickDirect_;
	public float trotStickDirect
	{
		get{return trotStickDirect_;}
		set{trotStickDirect_ = value;}
	}
	private float rudStickDirect_;
	public float rudStickDirect
	{
		get{return rudStickDirect_;}
		set{rudStickDirect_ = value;}
	}
	/// <summary>
	/// FixedUpdate never writes these four row values, so they change only through their setters.
	/// </summary>
	private float holdOnRow_;
	public float holdOnRow
	{
		get{return holdOnRow_;}
		set{holdOnRow_ = value;}
	}
	private float holdOffRow_;
	public float holdOffRow
	{
		get{return holdOffRow_;}
		set{holdOffRow_ = value;}
	}
	private float idleOnRow_;
	public float idleOnRow
	{
		get{return idleOnRow_;}
		set{idleOnRow_ = value;}
	}
	private float idleOffRow_;
	public float idleOffRow
	{
		get{return idleOffRow_;}
		set{idleOffRow_ = value;}
	}
	
	private float aelStickNet_;
	public float aelStickNet
	{
		get{return aelStickNet_;}
		set{aelStickNet_ = value;}
	}
	private float elevStickNet_;
	public float elevStickNet
	{
		get{return elevStickNet_;}
		set{elevStickNet_ = value;}
	}
	private float trotStickNet_;
	public float trotStickNet
	{
		get{return trotStickNet_;}
		set{trotStickNet_ = value;}
	}
	private float rudStickNet_;
	public float rudStickNet
	{
		get{return rudStickNet_;}
		set{rudStickNet_ = value;}
	}
	
	
	private float throttleHold_;
	public float throttleHold
	{
		get{return throttleHold_;}
		set{throttleHold_ = value;}
	}
	
	private float flightMode_;
	public float flightMode
	{
		get{return flightMode_;}
		set{flightMode_ = value;}
	}

	public void FixedUpdate(float fdt)
	{
		// ctl is taken only in the constructor, so a controller that appears later is not picked
		// up.
		if (ctl == null) return;
		
		// If getAxis(1) returns 0.4, aelStickDirect becomes -0.4 and aelStickNet stays 0.4.
		// Elevator and throttle are the same in both copies.
		aelStickDirect_ = -ctl.getAxis(1);
		elevStickDirect_ = ctl.getAxis(2);
		trotStickDirect_ = ctl.getAxis(3);
		rudStickDirect_ = -ctl.getAxis(4);
		
		aelStickNet_ = ctl.getAxis(1);
		elevStickNet_ = ctl.getAxis(2);
		trotStickNet_ = ctl.getAxis(3);
		rudStickNet_ = ctl.getAxis(4);
		
		throttleHold_ = ctx.throttleHold;
		// flightMode takes the context's idleUp value.
		flightMode_ = ctx.idleUp;
	}
	
	
}
