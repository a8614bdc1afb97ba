/*
 * Forwards every channel request to the controlling part, answering 0 until one is linked.
 */
using UnityEngine;

public class SimReceiver : SimPart{
	
	public SimReceiver(string t, string n):
	base(t, n)
	{
	}

	public override float getControlData(float channel) {
		if (controllingPart == null) return 0f;
		return controllingPart.getControlData(channel);
	}
}
