// Stand-in for the Moga game controller plug-in: no controller is ever connected, so every axis
// reads 0.
public enum MogaJoystickAxis { X, Y, Z, RZ }

public enum ControllerState { Disconnected, Connecting, Connected }

public static class MogaInput
{
	public static void RegisterInputAxis(string name, int axis) { }

	public static float GetAxis(string name) { return 0f; }

	public static ControllerState GetControllerState() { return ControllerState.Disconnected; }
}
