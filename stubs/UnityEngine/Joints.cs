// Stand-in for the Unity engine: wheel colliders and joints hold their settings. A wheel never
// touches ground here (GetGroundHit is false) and joints add no forces.
namespace UnityEngine
{
	public struct JointSpring
	{
		public float spring;
		public float damper;
		public float targetPosition;
	}

	public struct JointLimits
	{
		public float min;
		public float max;
	}

	public struct SoftJointLimit
	{
		public float limit;
	}

	public enum JointDriveMode { None, Position, Velocity, PositionAndVelocity }

	public struct JointDrive
	{
		public JointDriveMode mode;
		public float positionSpring;
		public float positionDamper;
		public float maximumForce;
	}

	public enum ConfigurableJointMotion { Locked, Limited, Free }

	public struct WheelFrictionCurve
	{
		public float extremumSlip;
		public float extremumValue;
		public float asymptoteSlip;
		public float asymptoteValue;
		public float stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float force;
		public Collider collider;
	}

	public class WheelCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float mass = 1f;
		public float suspensionDistance = 0.1f;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction;
		public WheelFrictionCurve sidewaysFriction;
		public float motorTorque;
		public float brakeTorque;
		public float steerAngle;
		/// <summary>
		/// A writable field that nothing updates here; in Unity rpm is read-only and comes from the
		/// wheel's simulation.
		/// </summary>
		public float rpm;

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			return false;
		}
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 axis = Vector3.right;
		public Vector3 anchor;
	}

	public class HingeJoint : Joint
	{
		public bool useLimits;
		public JointLimits limits;
	}

	public class ConfigurableJoint : Joint
	{
		public ConfigurableJointMotion xMotion, yMotion, zMotion;
		public ConfigurableJointMotion angularXMotion, angularYMotion, angularZMotion;
		public SoftJointLimit linearLimit;
		public JointDrive yDrive;
	}
}
