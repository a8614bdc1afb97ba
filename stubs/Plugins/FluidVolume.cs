// Stand-in for the buoyancy package's FluidVolume: a body of water whose flat surface lies at the
// height of its object.
using UnityEngine;

public class FluidVolume : MonoBehaviour
{
	/// The point moved straight up or down onto the surface.
	public Vector3 ProjectPointOntoSurface(Vector3 point)
	{
		return new Vector3(point.x, transform.position.y, point.z);
	}
}
