using UnityEngine;

/*
 * A rotor whose blade pitch follows a control part: the part named by the record's
 * inputPitchName and inputPitchType (channel inputPitchChanel) sets propPitchDegree across
 * propPitchDegreeMin..propPitchDegreeMax before the propeller physics runs. The main rotor
 * builds on it.
 */
public class PhysicsTailRotor : PhysicsProp {

	private ControlDataInterface controllingPartPitch = null;
	private float inputPitchChanel = 1f;
	private string inputPitchName = "none";
	private string inputPitchType = "none";

	public PhysicsTailRotor() {
		type = "tailrotor";
		name = "noname";
	}

	public PhysicsTailRotor(string t, string n) : base(t, n) {
	}

	override public void Init () {
		base.Init();
		inputPitchChanel = pr.getParamNum(inputPitchChanel, "inputPitchChanel");
		inputPitchName = pr.getParamVal(inputPitchName, "inputPitchName");
		inputPitchType = pr.getParamVal(inputPitchType, "inputPitchType");
	}

	override public void findControllingPart (ControlDataInterface[] parts) {
		base.findControllingPart(parts);
		if (parts == null) return;
		for (int i = 0; i < parts.Length; i++) {
			if (parts[i].name == inputPitchName && parts[i].type == inputPitchType) {
				controllingPartPitch = parts[i];
			}
		}
	}

	public void FixedUpdate () {
		if (controllingPartPitch != null) {
			float c = controllingPartPitch.getControlData(inputPitchChanel);
			if (c > 1) c = 1;
			if (c < -1) c = -1;
			propPitchDegree = propPitchDegreeMin + (c + 1) * 0.5f * (propPitchDegreeMax - propPitchDegreeMin);
		}
		base.FixedUpdate();
	}
}
