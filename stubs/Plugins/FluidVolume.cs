// Stand-in for the buoyancy package's FluidVolume: a body of water whose flat surface lies at the
// height of its object, within its own collider. Each physics step it sends OnFluidVolumeEnter to
// an object whose collider comes into its water (the collider's lowest point below the surface,
// within the volume's collider) and OnFluidVolumeExit when it leaves, with a FluidVolumeMessage
// of itself and that collider. It builds with the scripts, whose FluidVolumeMessage it sends.
using System.Collections.Generic;
using UnityEngine;

public class FluidVolume : MonoBehaviour
{
	private readonly List<Collider> inside = new List<Collider>();

	/// The point moved straight up or down onto the surface.
	public Vector3 ProjectPointOntoSurface(Vector3 point)
	{
		return new Vector3(point.x, transform.position.y, point.z);
	}

	void FixedUpdate()
	{
		Bounds water = collider.bounds;
		foreach (Collider c in FindObjectsOfType(typeof(Collider)))
		{
			Bounds b = c.bounds;
			Vector3 lowest = new Vector3(b.center.x, b.min.y, b.center.z);
			bool wet = c != collider && lowest.y < transform.position.y && water.Contains(lowest);
			if (wet == inside.Contains(c)) continue;
			if (wet) inside.Add(c);
			else inside.Remove(c);
			c.gameObject.SendMessage(wet ? "OnFluidVolumeEnter" : "OnFluidVolumeExit", new FluidVolumeMessage(this, c), SendMessageOptions.DontRequireReceiver);
		}
	}
}
