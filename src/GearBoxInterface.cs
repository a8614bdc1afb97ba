/*
 * A drive (motor and gearbox) that turns the shafts of propellers and rotors.
 */
public interface GearBoxInterface {

	// throttle position 0..1
	float getThrotPos();

	// the shaft's rpm with the load's moment of inertia and torque applied for dt
	float getDrifeshaftRPM(float shaftIdNumber, float rMI, float appliedTorque, float fdt);

	// the torque the shaft puts on the model's mount
	float getTorque(float shaftIdNumber);
}
