using System;
using UnityEngine;
using Xunit;

// The Buggy 2WD on the race track, set up as its prefab would be: a rigidbody root with the hidden
// "fmodel", the "CG" mark and the "body" (at the axle height) holding the wheel visuals "<wheel>"
// and suspension arms; each wheel's collider "<wheel>Col" is turned to roll along x; the wheelie
// bar's wheel has Wheel on its collider and WheelsRender on its visual, which hangs from a mount.
// Long axis x, left side +z. In the car stick mode (5) the pedal is the Elevator axis.
public class CarTests : Prefab
{
	GameObject car;

	void Drive(params string[] commands)
	{
		ctx.curLandscape = Array.FindIndex(ctx.landItems, g => g.title == "Race Track");
		Play("Buggy 2WD");
		car = new GameObject("ModelObject");
		car.AddComponent<Rigidbody>();
		Part("fmodel", car, Vector3.zero);
		Part("CG", car, new Vector3(0, 0.06f, 0));
		GameObject chassis = Part("body", car, new Vector3(0, 0.08f, 0));
		foreach (string w in new[] { "LFWheel", "RFWheel", "LBWheel", "RBWheel" })
		{
			Vector3 at = new Vector3(w[1] == 'F' ? 0.14f : -0.14f, 0, w[0] == 'L' ? 0.12f : -0.12f);
			Part(w + "Col", car, at + chassis.transform.localPosition).AddComponent<WheelCollider>().radius = 0.055f;
			Part(w, chassis, at);
			Part(w + "Arm", chassis, new Vector3(at.x, 0, at.z / 2));
		}
		Part("BarWheelCol", car, new Vector3(-0.3f, 0.05f, 0)).AddComponent<WheelCollider>();
		GameObject.Find("BarWheelCol").AddComponent<Wheel>();
		Part("BarWheel", Part("BarWheelMount", car, new Vector3(-0.3f, 0.05f, 0)), Vector3.zero).AddComponent<WheelsRender>();
		car.AddComponent<ModelContext>();
		Run(commands);
	}

	static GameObject Part(string name, GameObject parent, Vector3 at)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = at;
		// a wheel collider rolls along its z: turned to the model's x
		if (name.EndsWith("Col")) go.transform.localEulerAngles = new Vector3(0, 90, 0);
		return go;
	}

	static WheelCollider Col(string wheel) { return GameObject.Find(wheel + "Col").GetComponent<WheelCollider>(); }
	static Transform T(string name) { return GameObject.Find(name).transform; }
	// rpm of a wheel rolling at the speed (m/s)
	static float Rpm(WheelCollider c, float speed) { return speed * 60 / (2 * Mathf.PI * c.radius); }

	static void Same(Quaternion expected, Transform t) { Assert.True(Quaternion.Angle(expected, t.localRotation) < 0.1f); }

	[Fact]
	public void TheBuggySteersDrivesItsRearWheelsAndMovesItsWheelVisuals()
	{
		Drive("axis Rudder 1", "axis Elevator 1", "frames 5");
		Assert.Equal(Context.M_CAR, ctx.mType);
		// skill 2 gives 70% of the 30° lock; the wheel inside the turn gets 5° more
		Assert.Equal(21f, Col("LFWheel").steerAngle, 3);
		Assert.Equal(26f, Col("RFWheel").steerAngle, 3);
		Assert.Equal(0f, Col("LBWheel").steerAngle);
		Assert.Equal(0f, Col("LFWheel").motorTorque);
		Assert.True(Col("LBWheel").motorTorque > Col("RBWheel").motorTorque && Col("RBWheel").motorTorque > 0);
		Assert.Equal(250f, Col("RFWheel").suspensionSpring.spring);
		Assert.Equal(0.035f, Col("RBWheel").suspensionDistance);
		Assert.Equal(-0.03f, T("RFWheel").localPosition.y, 4);
		Assert.Equal(-0.035f, T("LBWheel").localPosition.y, 4);
		Same(Quaternion.Euler(0, 26, 0), T("RFWheel"));
		Same(Quaternion.Euler(-13.5f, 0, 0), T("LFWheelArm"));
		Same(Quaternion.Euler(13.5f, 0, 0), T("RFWheelArm"));
		Assert.Equal(-0.02f, T("LFWheelArm").localPosition.y, 4);
		// the wheelie bar's wheel: its own radius and travel, no steering, a nudge and a light brake
		WheelCollider bar = Col("BarWheel");
		Assert.Equal(0.02f, bar.radius);
		Assert.Equal(0.01f, bar.suspensionDistance);
		Assert.Equal(0f, bar.steerAngle);
		Assert.Equal(0.01f, bar.motorTorque);
		Assert.Equal(0.002f, bar.brakeTorque, 5);
		Assert.Equal(10f, bar.forwardFriction.extremumValue);
		Assert.Equal(0.04f, T("BarWheelMount").localPosition.y, 4);
		// one frame (0.02 s) at 100 rpm turns a wheel by 12°
		Col("LBWheel").rpm = 100;
		bar.rpm = 100;
		Run("frames 1");
		Same(Quaternion.Euler(0, 0, 12), T("LBWheel"));
		Same(Quaternion.Euler(0, 0, 12), T("BarWheel"));
		// a wheel the params don't name damps with the default 1000 under way
		GameObject spare = Part("SpareWheelCol", car, Vector3.zero);
		spare.AddComponent<WheelCollider>();
		spare.AddComponent<Wheel>();
		Run("frames 2");
		Assert.Equal(1000f, spare.GetComponent<WheelCollider>().suspensionSpring.damper);
	}

	[Fact]
	public void TheCentreOfMassSitsAtTheCGMarkOfATurnedCar()
	{
		Drive();
		car.transform.rotation = Quaternion.Euler(0, 0, 90);
		Run("frames 1");
		// the mark 0.06 above the root plus the params' CG, in the car's own frame
		Assert.True(Vector3.Distance(new Vector3(-0.01f, 0.04f, 0), car.rigidbody.centerOfMass) < 1e-4f);
	}

	[Fact]
	public void AMissingWheelColliderStopsTheCar()
	{
		Drive();
		T("RBWheelCol").name = "gone";
		Run("axis Rudder 1", "axis Elevator 1", "frames 2");
		Assert.Equal(0f, Col("LFWheel").steerAngle);
		Assert.Equal(0f, Col("LBWheel").motorTorque);
	}

	[Fact]
	public void DriveTorqueFollowsTheSpeedErrorSplitByTheSteering()
	{
		Drive("axis Rudder 1", "axis Elevator 1", "frames 1");
		WheelCollider lb = Col("LBWheel"), rb = Col("RBWheel");
		// 1.5 scaled to 120 steps a second is 1.25, split 1 ± 0.3 by full right steering
		Assert.Equal(1.625f, lb.motorTorque, 4);
		Assert.Equal(0.875f, rb.motorTorque, 4);
		// full pedal asks 12 m/s; the torque falls off over the last 2 m/s and turns to braking beyond
		lb.rpm = Rpm(lb, 13);
		rb.rpm = Rpm(rb, 11);
		Run("axis Rudder 0", "frames 1");
		Assert.Equal(-0.625f, lb.motorTorque, 3);
		Assert.Equal(0.625f, rb.motorTorque, 3);
		// the pedal at rest asks half the top speed; a crash asks a stop
		Run("axis Elevator 0", "frames 1");
		Assert.Equal(-1.25f, lb.motorTorque, 3);
		lb.rpm = Rpm(lb, 1);
		ctx.crashFlag = 1;
		Run("frames 1");
		Assert.Equal(-0.625f, lb.motorTorque, 3);
	}
}
