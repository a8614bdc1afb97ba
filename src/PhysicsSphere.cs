/*
 * A drag body ("dragsphere" records): a PhysicsWing of that type, which gives drag opposite its
 * airflow and no lift.
 */
public class PhysicsSphere : PhysicsWing {
}
