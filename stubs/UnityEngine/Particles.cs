// Stand-in for the Unity engine: the legacy particle emitter and animator hold their settings;
// no particle is drawn.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float maxEmission = 10f;
		public float maxEnergy = 1f;
		public Vector3 localVelocity;
	}

	public class ParticleAnimator : Component
	{
		public Vector3 force;
	}
}
