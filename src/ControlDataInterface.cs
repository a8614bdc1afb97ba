/*
 * A part that other parts can read a control signal from, found by its name and type.
 */
public interface ControlDataInterface {

	string name { get; }
	string type { get; }

	float getControlData(float channel);
}
