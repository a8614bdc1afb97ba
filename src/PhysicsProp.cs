/*
 * Simulates a spinning propeller or rotor on a Unity rigidbody and draws its spinning meshes. Init
 * must run first: it reads tuning values through pr, loads airfoil data into af and finds the
 * rotating child transforms. Each physics step works out the hub's airspeed, takes shaft RPM from
 * a throttle control or a gearbox, and then applies thrust, reaction torque, damping and
 * gyroscopic forces to mctx.body. Each frame, Update spins and fades the meshes. A part with
 * controlSound equal to 1 also publishes rpm, throttle and relative pitch to mctx, where other
 * parts read them.
 */
using System;
using UnityEngine;

public class PhysicsProp : PhysicsPart {
    /// <summary>
    /// Set by findGearBoxPart when a part's name and type match inputMotorName and inputMotorType.
    /// computePropRPM reads RPM and mount torque from it.
    /// </summary>
    internal GearBoxInterface controllingPartGearBox;
    /// <summary>
    /// When this is non-null, computePropRPM takes RPM straight from the control value and returns
    /// before the gearbox path runs.
    /// </summary>
    internal ControlDataInterface controllingPartThrot;
    internal float groundDisturbanceCoef;
    internal float propAccelerationTorqCoef;
    internal float propConningCoef;
    internal float propConningDragCoef;
    /// <summary>
    /// A value of 1 negates RPM in throttle mode and flips the sign of the reaction torque couple.
    /// A value of 0 makes propPosition decrease instead of increase.
    /// </summary>
    internal float propDirection;
    private float renderStyle;
    internal float translationalThrustCoef;
    internal float throtControl;
    internal float propRPM;
    internal float propPosition;
    internal float propEnergy;
    internal float propVelocity;
    internal float propMI;
    internal float engineTorque;
    internal float propHP;
    internal float propTorque;
    internal float propMountTorque;
    internal float propThrust;
    internal float propWashSpeedMs;
    internal float frontalSpeedMs;
    internal float relativePropPitch;
    internal float relativePropPitchDegree;
    internal float renderDiam;
    internal float zeroPropPitch;
    internal float zeroPropPitchDeg;
    private Transform propTg;
    private Transform propBladesTg;
    private Transform propDiskTg;
    private Transform propHeadTg;
    /// <summary>
    /// Init derives a value from 0 to 8 from renderGroupName. The values 2, 3, 4, 6 and 8 are the
    /// names ending in a digit that initPropRenderer splits. The values 5 and 6 (tail, tail1) make
    /// Update spin the blades about local Z instead of Y.
    /// </summary>
    private float legacyGroupIndex;
    private float rotDeg;
    /// <summary>
    /// propRPM as a fraction of propMaxRPM, clamped to 0..1 in Update.
    /// </summary>
    private float rpm;
    private float fdt_;
    private Vector3 pt;
    internal float qq;
    /// <summary>
    /// Smoothed extra acceleration torque. Each accelerating step keeps 80% of the old value and
    /// adds 20% of the new one.
    /// </summary>
    internal float avgD;
    /// <summary>
    /// RPM seen on the previous accelerating check. Zero means there is no earlier sample, so no
    /// delta is taken.
    /// </summary>
    internal float oldPropRPM;
    private string name_ = string.Empty;
    private string type_ = string.Empty;
    internal float driveshaftNumber = 1f;
    internal string airfoilDataName = "NACA-0009";
    internal string breakPartName = string.Empty;
    internal float controlSound = 1f;
    internal float groundDistanceCoef = 1f;
    internal float groundLiftCoef = 1.3f;
    internal float inputMotorDriveshaftNumber = 1f;
    internal string inputMotorName = "none";
    internal string inputMotorType = "none";
    internal float propAccelerationRPMStart = 500f;
    internal float propAccelerationRotSec = 500f;
    internal float propDiamInch = 12f;
    internal float propDragAdjustment = 1f;
    internal float propInducedDragAdjustment = 1f;
    internal float propLiftAdjustment = 1f;
    internal float propMass = 0.01f;
    internal float propMaxRPM = 6000f;
    internal float propPitchDegree = 6f;
    internal float propPitchDegreeMax = 16f;
    internal float propPitchDegreeMin = -16f;
    internal float propPitchInch = 6f;
    internal float propPrecessionForce = 0.2f;
    internal float propTorqCoef = 1f;
    internal float propWindmillAdjustment = 1f;
    internal string renderGroupName = string.Empty;
    internal float translationalMaxSpeedMs = 10f;
    /// <summary>
    /// The four damping coefficients are read only for the "propeller" and "mainrotor" types. For
    /// any other type, Init sets propDampCoef to 0 and applyStabForces adds nothing.
    /// </summary>
    public float propDampCoef = 1f;
    public float zRotDampCoef = 1f;
    public float yRotDampCoef = 1f;
    public float xRotDampCoef = 1f;
    internal float airfoilIndex = 3f;
    private Vector3 propWashVect_ = default(Vector3);
    private Airfoil af = new Airfoil();
    /// <summary>
    /// An x of 999 marks that no earlier position exists. The first computeSpeeds call therefore
    /// skips the finite-difference velocity and only stores the point.
    /// </summary>
    private Vector3 ptOld = new Vector3(999f, 0f, 0f);
    private Vector3 windVect = default(Vector3);
    private Vector3 worldSpeedVect = default(Vector3);
    private Vector3 localSpeedVect = default(Vector3);
    private Vector3 localSpeedVectNorm = default(Vector3);

    public PhysicsProp() {
        type_ = "propeller";
        name_ = "noname";
    }

    public PhysicsProp(string t, string n) {
        type_ = t;
        name_ = n;
    }

    public string name {
        get { return name_; }
        set { name_ = value; }
    }

    public string type {
        get { return type_; }
        set { type_ = value; }
    }

    public Vector3 propWashVect {
        get { return propWashVect_; }
        set { propWashVect_ = value; }
    }

    /// <summary>
    /// Time.deltaTime copied at the start of FixedUpdate. The gearbox call, the angle integration
    /// and the acceleration torque all use it.
    /// </summary>
    public float fdt {
        get { return fdt_; }
        set { fdt_ = value; }
    }

    public virtual void Start() {
    }

    public virtual void Init() {
        // Uses the mass and diameter held before the parameter reads below. computePropRPM
        // replaces it through computeMI on every gearbox step.
        propMI = propMass * propDiamInch * propDiamInch * 0.125f;
        // Each read passes the field's current value along with a parameter key, and the field
        // keeps whatever comes back.
        airfoilDataName = pr.getParamVal(airfoilDataName, "airfoilDataName");
        breakPartName = pr.getParamVal(breakPartName, "breakPartName");
        controlSound = pr.getParamNum(controlSound, "controlSound");
        debug = pr.getParamNum(debug, "debug");
        groundDistanceCoef = pr.getParamNum(groundDistanceCoef, "groundDistanceCoef");
        groundLiftCoef = pr.getParamNum(groundLiftCoef, "groundLiftCoef");
        groundDisturbanceCoef = pr.getParamNum(groundDisturbanceCoef, "groundDisturbanceCoef");
        inputMotorDriveshaftNumber = pr.getParamNum(inputMotorDriveshaftNumber, "inputMotorDriveshaftNumber");
        inputMotorName = pr.getParamVal(inputMotorName, "inputMotorName");
        inputMotorType = pr.getParamVal(inputMotorType, "inputMotorType");
        propAccelerationRPMStart = pr.getParamNum(propAccelerationRPMStart, "propAccelerationRPMStart");
        propAccelerationRotSec = pr.getParamNum(propAccelerationRotSec, "propAccelerationRotSec");
        propAccelerationTorqCoef = pr.getParamNum(propAccelerationTorqCoef, "propAccelerationTorqCoef");
        propConningCoef = pr.getParamNum(propConningCoef, "propConningCoef");
        propConningDragCoef = pr.getParamNum(propConningDragCoef, "propConningDragCoef");
        propDiamInch = pr.getParamNum(propDiamInch, "propDiamInch");
        propDirection = pr.getParamNum(propDirection, "propDirection");
        propDragAdjustment = pr.getParamNum(propDragAdjustment, "propDragAdjustment");
        propInducedDragAdjustment = pr.getParamNum(propInducedDragAdjustment, "propInducedDragAdjustment");
        propLiftAdjustment = pr.getParamNum(propLiftAdjustment, "propLiftAdjustment");
        propMass = pr.getParamNum(propMass, "propMass");
        propMaxRPM = pr.getParamNum(propMaxRPM, "propMaxRPM");
        propPitchDegree = pr.getParamNum(propPitchDegree, "propPitchDegree");
        propPitchDegreeMax = pr.getParamNum(propPitchDegreeMax, "propPitchDegreeMax");
        propPitchDegreeMin = pr.getParamNum(propPitchDegreeMin, "propPitchDegreeMin");
        propPitchInch = pr.getParamNum(propPitchInch, "propPitchInch");
        propPrecessionForce = pr.getParamNum(propPrecessionForce, "propPrecessionForce");
        propTorqCoef = pr.getParamNum(propTorqCoef, "propTorqCoef");
        propWindmillAdjustment = pr.getParamNum(propWindmillAdjustment, "propWindmillAdjustment");
        renderGroupName = pr.getParamVal(renderGroupName, "renderGroupName");
        renderStyle = pr.getParamNum(renderStyle, "renderStyle");
        translationalMaxSpeedMs = pr.getParamNum(translationalMaxSpeedMs, "translationalMaxSpeedMs");
        translationalThrustCoef = pr.getParamNum(translationalThrustCoef, "translationalThrustCoef");
        // Only these two types get the damping parameters. Zeroing propDampCoef for any other type
        // switches off the whole body of applyStabForces.
        if (type == "propeller" || type == "mainrotor") {
            propDampCoef = pr.getParamNum(propDampCoef, "propDampCoef");
            xRotDampCoef = pr.getParamNum(xRotDampCoef, "xRotDampCoef");
            yRotDampCoef = pr.getParamNum(yRotDampCoef, "yRotDampCoef");
            zRotDampCoef = pr.getParamNum(zRotDampCoef, "zRotDampCoef");
        } else {
            propDampCoef = 0f;
        }
        // Maps known group names to an index. Any other name stays 0 and is never split into base
        // and suffix.
        legacyGroupIndex = 0f;
        if (renderGroupName == "Prop") {
            legacyGroupIndex = 1f;
        }
        if (renderGroupName == "Prop1") {
            legacyGroupIndex = 2f;
        }
        if (renderGroupName == "Prop2") {
            legacyGroupIndex = 3f;
        }
        if (renderGroupName == "Prop3") {
            legacyGroupIndex = 4f;
        }
        if (renderGroupName == "tail") {
            legacyGroupIndex = 5f;
        }
        if (renderGroupName == "tail1") {
            legacyGroupIndex = 6f;
        }
        if (renderGroupName == "rotor") {
            legacyGroupIndex = 7f;
        }
        if (renderGroupName == "rotor1") {
            legacyGroupIndex = 8f;
        }
        // Airfoil tables are loaded from the model directory under mctx.appDataPath, which is
        // joined with a trailing slash.
        af = new Airfoil();
        af.readAirfoils(mctx.appDataPath + mctx.modelDirName + "/", airfoilDataName);
        // If the root has no "body" child, Find returns null. initPropRenderer then returns at
        // once, all four transforms stay null, and Update skips them.
        initPropRenderer(transform.root.Find("body"));
        Debug.Log("PhysicsProp: Init " + name);
    }

    public virtual void findControllingPart(ControlDataInterface[] parts) {
        if (debug == 1f) {
            Debug.Log("PhysicsProp: findControllingPart: " + name);
        }
    }

    /// <summary>
    /// Walks every part without breaking, so the last part matching both name and type wins. A
    /// matching part must implement GearBoxInterface or the cast throws. A null array leaves any
    /// earlier gearbox in place.
    /// </summary>
    public virtual void findGearBoxPart(SimPart[] parts) {
        if (debug == 1f) {
            Debug.Log("PhysicsProp: findGearBoxPart: ");
        }
        if (parts == null) {
            return;
        }
        for (int i = 0; i < parts.Length; i++) {
            if (parts[i].name == inputMotorName && parts[i].type == inputMotorType) {
                if (debug == 1f) {
                    Debug.Log("PhysicsProp: findGearBoxPart: FOUND! name=" + name + " " + type + " cpart name,type=" + parts[i].name + " " + parts[i].type);
                }
                controllingPartGearBox = (GearBoxInterface)parts[i];
            } else if (debug == 1f) {
                Debug.Log("PhysicsProp: findGearBoxPart: look at  name=" + name + " " + type + " cpart name,type=" + parts[i].name + " " + parts[i].type);
            }
        }
    }

    /// <summary>
    /// Recursively searches the hierarchy depth first, so a later match overwrites an earlier one.
    /// Example: "Prop2" (index 3) splits into "Prop" and "2" and looks for Prop2_rot,
    /// PropBlades2_rot, PropHead2_rot and PropDisk2_rot.
    /// </summary>
    private void initPropRenderer(Transform tr) {
        string baseName = renderGroupName;
        string suffix = string.Empty;
        // Names of two characters or fewer are never split.
        if (renderGroupName.Length > 2) {
            baseName = renderGroupName.Substring(0, renderGroupName.Length - 1);
            suffix = renderGroupName.Substring(renderGroupName.Length - 1);
        }
        // Splitting is undone for every index except 2, 3, 4, 6 and 8. For example, "rotor" would
        // otherwise become "roto" + "r"; instead it looks for rotorBlades_rot.
        if (!(legacyGroupIndex == 2f || legacyGroupIndex == 3f || legacyGroupIndex == 4f || legacyGroupIndex == 6f || legacyGroupIndex == 8f)) {
            baseName = renderGroupName;
            suffix = string.Empty;
        }
        // The name pieces are worked out before this check, so a null root simply returns without
        // searching.
        if (tr == null) {
            return;
        }
        for (int i = 0; i < tr.childCount; i++) {
            Transform child = tr.GetChild(i);
            if (child.name == renderGroupName + "_rot") {
                propTg = child;
            }
            if (child.name == baseName + "Blades" + suffix + "_rot") {
                propBladesTg = child;
            }
            if (child.name == baseName + "Head" + suffix + "_rot") {
                propHeadTg = child;
            }
            if (child.name == baseName + "Disk" + suffix + "_rot") {
                propDiskTg = child;
            }
            initPropRenderer(child);
        }
    }

    /// <summary>
    /// Runs once per rendered frame. It only moves and fades meshes and publishes shared values; it
    /// applies no forces.
    /// </summary>
    public void Update() {
        // Example: with propMaxRPM 6000, a propRPM of 3000 gives 0.5. A negative RPM clamps to 0.
        rpm = propRPM / propMaxRPM;
        if (rpm > 1f) {
            rpm = 1f;
        }
        if (rpm < 0f) {
            rpm = 0f;
        }
        float rotPerSec = propRPM / 60f;
        float maxRotPerSec = 1.11172e+06f;
        if (rotPerSec > maxRotPerSec) {
            rotPerSec = maxRotPerSec + (rotPerSec - maxRotPerSec) / propMaxRPM;
        }
        // With 3000 RPM (50 rev/s) and a 0.01 s frame, this adds 180 degrees. rotDeg keeps growing
        // and is never wrapped.
        rotDeg = rotDeg + rotPerSec * 360f * Time.deltaTime;
        if (propTg != null) {
            propTg.transform.localRotation = Quaternion.Euler(0f, rotDeg, 0f);
        }
        Vector3 bladeEuler = new Vector3(0f, rotDeg, 0f);
        // The tail groups spin about local Z. Every other group spins about local Y.
        if (legacyGroupIndex >= 5f && legacyGroupIndex <= 6f) {
            bladeEuler = new Vector3(0f, 0f, rotDeg);
        }
        if (propBladesTg != null) {
            propBladesTg.transform.localRotation = Quaternion.Euler(bladeEuler);
        }
        if (propHeadTg != null) {
            propHeadTg.transform.localRotation = Quaternion.Euler(bladeEuler);
        }
        if (propDiskTg != null) {
            propDiskTg.transform.localRotation = Quaternion.Euler(bladeEuler);
        }
        // The bands are chosen from the shared mctx.rpm, not this part's own rpm. Example: 0.75
        // gives blades 0.94 and disk 0.8. At 0.2 or below, the blades are opaque (0) and the disk
        // fully transparent (1). These are transparencies, since setTranspGameObject sets alpha to
        // 1 minus the value.
        float bladeTransp = 1f;
        float diskTransp = 1f;
        if (mctx.rpm > 0.9f) {
            bladeTransp = 0.98f;
            diskTransp = 0.9f;
        } else if (mctx.rpm > 0.8f) {
            bladeTransp = 0.96f;
            diskTransp = 0.85f;
        } else if (mctx.rpm > 0.7f) {
            bladeTransp = 0.94f;
            diskTransp = 0.8f;
        } else if (mctx.rpm > 0.6f) {
            bladeTransp = 0.92f;
            diskTransp = 0.77f;
        } else if (mctx.rpm > 0.2f) {
            bladeTransp = 0.9f;
            diskTransp = 0.73f;
        } else {
            bladeTransp = 0f;
            diskTransp = 1f;
        }
        // A crash state of 3 forces the stopped look: solid blades and a hidden disk.
        if (mctx.modelCrash == 3f) {
            bladeTransp = 0f;
            diskTransp = 1f;
        }
        // The hub transform takes the blade value. The head transform is rotated but never faded.
        setTransp(propTg, bladeTransp);
        setTransp(propBladesTg, bladeTransp);
        setTransp(propDiskTg, diskTransp);
        // Only a part with controlSound 1 writes the shared rpm and throttle. That value then
        // drives the fade bands and damping of every part that reads mctx.rpm.
        if (controlSound == 1f) {
            mctx.rpm = rpm;
            if (controllingPartGearBox != null) {
                mctx.curThrot = controllingPartGearBox.getThrotPos();
            }
        }
    }

    /// <summary>
    /// Fades only the immediate children of the transform, not deeper descendants.
    /// </summary>
    private void setTransp(Transform tr, float v) {
        if (tr == null) {
            return;
        }
        for (int i = 0; i < tr.childCount; i++) {
            GameObject child = tr.GetChild(i).gameObject;
            setTranspGameObject(child, v);
        }
    }

    /// <summary>
    /// Materials whose shader name contains "Reflect" keep their colour. Any exception, such as a
    /// child with no MeshFilter, is swallowed, so that child is left as it was. Reading
    /// renderer.material gives the renderer its own material instance.
    /// </summary>
    public void setTranspGameObject(GameObject go, float t) {
        try {
            MeshFilter meshFilter = go.GetComponent<MeshFilter>();
            if (meshFilter.renderer.material.shader.name.IndexOf("Reflect") >= 0) {
                return;
            }
            Color color = meshFilter.renderer.material.color;
            color.a = 1f - t;
            meshFilter.renderer.material.SetColor("_Color", color);
        } catch (Exception) {
        }
    }

    /// <summary>
    /// The order matters. computeSpeeds sets frontalSpeedMs and relativePropPitch, which the RPM
    /// and thrust steps use. applyThrustForce sets propTorque, which the next step's gearbox call
    /// reads back as load.
    /// </summary>
    public void FixedUpdate() {
        fdt = Time.deltaTime;
        PropCalc.debug = debug;
        // Pitch in inches is recomputed from degrees on every step, so propPitchDegree is the
        // value that counts.
        propPitchInch = PropCalc.getPitchInch(propDiamInch, propPitchDegree);
        computeSpeeds();
        computePropRPM();
        applyThrustForce();
        applyTorqForce();
        applyStabForces();
        float degSecLimit = 10000f;
        // The sign of propPrecessionForce picks the mode. Positive applies precession forces;
        // negative applies the stabilising variant with the magnitude; zero applies neither.
        if (propPrecessionForce > 0f) {
            applyGyroPrecForces(degSecLimit, propPrecessionForce);
        }
        if (propPrecessionForce < 0f) {
            applyGyroStabForces(degSecLimit, -propPrecessionForce);
        }
    }

    /// <summary>
    /// Works out velocity as the change in the hub's world position over dt, plus the local wind.
    /// Example: moving 0.05 m in 0.02 s gives 2.5 m/s. The dt floor of 0.001 s caps the speed a
    /// tiny step could produce.
    /// </summary>
    internal virtual void computeSpeeds() {
        pt = transform.TransformPoint(default(Vector3));
        if (mctx.getWind() != null) {
            windVect = mctx.getWind().getWindVect(pt);
        }
        float dt = fdt;
        if (dt < 0.001f) {
            dt = 0.001f;
        }
        // On the first call, worldSpeedVect keeps its zero default.
        if (ptOld.x != 999f) {
            worldSpeedVect = (pt - ptOld) / dt;
            worldSpeedVect = worldSpeedVect + windVect;
        }
        ptOld = pt;
        localSpeedVect = transform.InverseTransformDirection(worldSpeedVect);
        localSpeedVectNorm = localSpeedVect;
        // Normalizing a near-zero vector gives zero in Unity, so a still prop gets a zero
        // direction.
        localSpeedVectNorm.Normalize();
        if (debug == 1f) {
            Debug.Log("1worldSpeedVect=" + worldSpeedVect + " localSpeedVect=" + localSpeedVect);
        }
        // Local Y is the prop's axis, so the airspeed along it is the frontal speed.
        frontalSpeedMs = localSpeedVect.y;
        // PropCalc turns frontal speed and RPM into a pitch in inches. Subtracting it from the
        // blade pitch gives the relative pitch, in inches and in degrees.
        zeroPropPitch = PropCalc.getPropPitchInch(frontalSpeedMs, propRPM);
        if (debug == 2f) {
            Debug.Log(" speed=" + worldSpeedVect.magnitude + " zeroPropPitch=" + zeroPropPitch + " propRPM=" + propRPM + " frontalSpeedMs=" + frontalSpeedMs);
        }
        zeroPropPitchDeg = PropCalc.getPitchDegree(propDiamInch, zeroPropPitch);
        relativePropPitch = propPitchInch - zeroPropPitch;
        relativePropPitchDegree = propPitchDegree - zeroPropPitchDeg;
        if (controlSound == 1f) {
            mctx.relativePropPitchDegree = relativePropPitchDegree;
        }
    }

    public float getPropPosition() {
        return propPosition;
    }

    /// <summary>
    /// Works out the shaft's RPM, angle and kinetic energy. In throttle mode it returns early, so
    /// propPosition, propEnergy and propMountTorque are not updated there.
    /// </summary>
    private void computePropRPM() {
        if (controllingPartThrot != null) {
            throtControl = controllingPartThrot.getControlData(inputMotorDriveshaftNumber);
            // Maps a control value of -1..1 to 0..1. Example: 0 gives 0.5, or 3000 RPM with
            // propMaxRPM 6000.
            float throtRatio = (throtControl + 1f) * 0.5f;
            propRPM = propMaxRPM * throtRatio;
            if (propDirection == 1f) {
                propRPM = -propRPM;
            }
            return;
        }
        if (controllingPartGearBox == null) {
            return;
        }
        // Negative torque, where the air drives the prop, is scaled by propWindmillAdjustment
        // before it is passed as load.
        float loadTorque = propTorque;
        if (propTorque < 0f) {
            loadTorque = propTorque * propWindmillAdjustment;
        }
        propMI = computeMI(0.5f, propMass, propDiamInch);
        // The gearbox returns the new shaft RPM from this prop's inertia, its load torque and the
        // step length. Mount torque is read right after for applyTorqForce.
        propRPM = controllingPartGearBox.getDrifeshaftRPM(inputMotorDriveshaftNumber, propMI, loadTorque, fdt);
        propMountTorque = controllingPartGearBox.getTorque(inputMotorDriveshaftNumber);
        if (float.IsInfinity(propRPM)) {
            propRPM = 0f;
        }
        // The crash overrides run in order, so a later one wins. A main-rotor crash leaves 30 RPM
        // unless a prop or tail-rotor crash is also flagged, which sets 0.
        if (mctx.modelCrash > 0f && mctx.mainRotorCrash == 1f) {
            propRPM = 30f;
            propMountTorque = 0f;
        }
        if (mctx.modelCrash > 0f && mctx.propCrash == 1f) {
            propRPM = 0f;
            propMountTorque = 0f;
        }
        if (mctx.modelCrash > 0f && mctx.tailRotorCrash == 1f) {
            propRPM = 0f;
            propMountTorque = 0f;
        }
        // Converts RPM to rad/s. Example: 3000 RPM gives about 314.16 rad/s.
        propVelocity = propRPM * Mathf.PI / 30f;
        if (propDirection == 0f) {
            propPosition = propPosition - propVelocity * fdt;
        } else {
            propPosition = propPosition + propVelocity * fdt;
        }
        // Wraps the angle into 0..2π. Example: -0.5 gives -0.5 % 2π = -0.5, plus 2π, which is
        // about 5.78.
        if (propPosition > 6.283185307179586) {
            propPosition = propPosition % 6.2831855f;
        }
        if (propPosition < 0f) {
            propPosition = propPosition % 6.2831855f + 6.2831855f;
        }
        // Rotational kinetic energy, ½·I·ω², in joules when the inertia comes from computeMI.
        propEnergy = 0.5f * propMI * propVelocity * propVelocity;
        if (debug == 2f) {
            Debug.Log(name + " rpm=" + propRPM + " thrust gm=" + propThrust * 1000f / 9.8f + " deg=" + propPitchDegree + " rel deg=" + relativePropPitchDegree);
            Debug.Log(name + " tq=" + propTorque + " eng tq=" + engineTorque + " pwr=" + propHP * 745f + " enrgy=" + propEnergy / 36000f);
        }
    }

    /// <summary>
    /// Converts the diameter in inches to a radius in metres and the mass in pounds to kilograms,
    /// then returns k·m·r². Example: k 0.5, mass 0.01, diameter 12 gives r 0.1524 m, m 0.0045359 kg
    /// and I ≈ 5.27e-5.
    /// </summary>
    internal static float computeMI(float k, float mass, float diam) {
        float radius = diam * 0.0254f / 2f;
        float mi = k * mass * 0.45359f * radius * radius;
        return mi;
    }

    /// <summary>
    /// Converts RPM to rad/s and returns ½·I·ω², using the inertia from computeMI.
    /// </summary>
    internal static float computeEnergyJ1(float k, float mass, float diam, float rpm) {
        float angVel = rpm / 60f * 2f * Mathf.PI;
        float mi = computeMI(k, mass, diam);
        float energy = 0.5f * mi * angVel * angVel;
        return energy;
    }

    /// <summary>
    /// Adds a smoothed extra torque while the prop spins up above propAccelerationRPMStart. A
    /// coefficient of 0 switches this off completely.
    /// </summary>
    internal virtual float adjustAccelerationPropTorque(float t) {
        if (propAccelerationTorqCoef == 0f) {
            return t;
        }
        float rpmDelta = 0f;
        // Below the start RPM the torque passes through unchanged and oldPropRPM is not refreshed.
        // Here a negative propRPM is also clamped to 0 in the field itself.
        if (propRPM < propAccelerationRPMStart) {
            if (propRPM < 0f) {
                propRPM = 0f;
            }
            return t;
        }
        if (oldPropRPM != 0f) {
            rpmDelta = propRPM - oldPropRPM;
        }
        oldPropRPM = propRPM;
        // When RPM is flat or falling, avgD is neither updated nor added, so it holds its last
        // value.
        if (rpmDelta > 0f) {
            // RPM change per second, capped at propAccelerationRotSec. Example: I 5.27e-5, accel
            // 500 and coefficient 1 give 0.0659. From a zero avgD, the first step adds 0.0132.
            float accel = rpmDelta / fdt;
            if (accel > propAccelerationRotSec) {
                accel = propAccelerationRotSec;
            }
            float accelTorque = propMI * accel * accel * 0.005f * propAccelerationTorqCoef;
            avgD = 0.8f * avgD + 0.2f * accelTorque;
            t += avgD;
        }
        return t;
    }

    /// <summary>
    /// Identity hook: the torque computed by PropCalc is returned unchanged here.
    /// </summary>
    public virtual float adjustPropTorque(float t) {
        return t;
    }

    internal virtual void applyThrustForce() {
        if (debug == 2f) {
            Debug.Log("applyThrustForce " + name + " propPitchDegree=" + propPitchDegree + " propRPM=" + propRPM + " frontalSpeedMs=" + frontalSpeedMs);
        }
        // Thrust, wash speed and drag torque all come from PropCalc, using this step's pitch, RPM,
        // frontal speed and airfoil data. propHP is then derived from torque and RPM.
        propThrust = propLiftAdjustment * PropCalc.getPropThrustNt(propDiamInch, propPitchDegree, propRPM, propLiftAdjustment, frontalSpeedMs, af);
        propWashSpeedMs = PropCalc.getPropSpeedMS(relativePropPitch, propRPM);
        propTorque = PropCalc.getPropTorque(propDiamInch, propPitchDegree, propRPM, propDragAdjustment, propInducedDragAdjustment, frontalSpeedMs, af);
        propTorque = adjustPropTorque(propTorque);
        propHP = PropCalc.getHPFromTorque(propTorque, propRPM);
        if (debug == 2f) {
            Debug.Log("applyThrustForce " + name + " thrustNt=" + propThrust + " torque=" + propTorque);
        }
        // Speed across the disk (local XZ) boosts thrust. Example: max 10 m/s, a sideways speed of
        // 5 and coefficient 0.2 give a factor of 1.1. Speeds above the max give the full 1 +
        // coefficient.
        float translationalFactor = (float)Math.Sqrt(localSpeedVect.x * localSpeedVect.x + localSpeedVect.z * localSpeedVect.z);
        if (translationalFactor > translationalMaxSpeedMs) {
            translationalFactor = translationalMaxSpeedMs;
        }
        translationalFactor = 1f + translationalFactor / translationalMaxSpeedMs * translationalThrustCoef;
        propThrust = propThrust * translationalFactor;
        // The force point starts at the hub, and ground effect and coning may shift it within the
        // disk plane. An exception there is logged, and thrust and position keep whatever was
        // computed before it.
        Vector3 forcePos = new Vector3(0f, 0f, 0f);
        try {
            propThrust = computeGroundEffectAtPos(ref forcePos, propThrust);
            computeConningAtPos(ref forcePos);
        } catch (Exception ex) {
            Debug.Log(ex.Message);
        }
        Vector3 thrustVect = new Vector3(0f, propThrust, 0f);
        // Coning adds drag against the sideways direction of motion, in proportion to the size of
        // the thrust. Below 0.1 m/s the drag is zero.
        if (propConningCoef != 0f) {
            float speedFactor = 1f;
            if (localSpeedVect.magnitude < 0.1f) {
                speedFactor = 0f;
            }
            thrustVect.x = -localSpeedVectNorm.x * Math.Abs(propThrust) * propConningDragCoef * 0.03f * speedFactor;
            thrustVect.z = -localSpeedVectNorm.z * Math.Abs(propThrust) * propConningDragCoef * 0.03f * speedFactor;
        }
        // NaN components are zeroed before the vector reaches the rigidbody. Infinite values are
        // left as they are.
        thrustVect = checkNum(thrustVect);
        thrustVect = transform.TransformDirection(thrustVect);
        if (debug == 1f) {
            Debug.Log("worldSpeed=" + worldSpeedVect.magnitude + " trot=" + throtControl);
        }
        if (debug == 1f) {
            Debug.Log(name + " pitch=" + propPitchInch + " rpm=" + propRPM + " propThrust=" + propThrust + " thr.mag=" + thrustVect.magnitude + " tork=" + propTorque + " relPropPitch=" + relativePropPitch + " propWashSpeed=" + propWashSpeedMs);
        }
        // Applying the force at the shifted point gives tilting moments as well as lift.
        mctx.body.AddForceAtPosition(thrustVect, transform.TransformPoint(forcePos));
        // The wash points along the world thrust direction with length propWashSpeedMs. The
        // backing field is normalized directly because the property returns a copy. Zero thrust
        // leaves a zero wash vector.
        propWashVect = thrustVect;
        propWashVect_.Normalize();
        propWashVect = propWashVect * propWashSpeedMs;
    }

    public Vector3 getPropSpeedVect() {
        return worldSpeedVect;
    }

    public Vector3 getWorldPropWashVect() {
        return propWashVect;
    }

    /// <summary>
    /// Zeroes each NaN component independently.
    /// </summary>
    private Vector3 checkNum(Vector3 v) {
        if (float.IsNaN(v.x)) {
            v.x = 0f;
        }
        if (float.IsNaN(v.y)) {
            v.y = 0f;
        }
        if (float.IsNaN(v.z)) {
            v.z = 0f;
        }
        return v;
    }

    /// <summary>
    /// Example: diameter 12 and coefficient 1 give radius 0.15 and minDist 0.15. Ground distance is
    /// clamped to 0.15..0.45, so effect is 1 at 0.15, 0.5 at 0.3 and 0 at 0.45. With groundLiftCoef
    /// 1.3, full effect multiplies thrust by 1.3.
    /// </summary>
    internal virtual float computeGroundEffectAtPos(ref Vector3 tPos, float thrust) {
        if (groundDistanceCoef == 0f) {
            return thrust;
        }
        float groundDist = mctx.getGroundDistance(transform.TransformPoint(tPos));
        // A lift coefficient below 1 is raised to 1 in the field itself, so ground effect can
        // never reduce thrust.
        if (groundLiftCoef < 1f) {
            groundLiftCoef = 1f;
        }
        float effect = groundDist;
        float radius = propDiamInch * 0.025f * 0.5f;
        float minDist = radius * groundDistanceCoef;
        if (effect > 3f * minDist) {
            effect = 3f * minDist;
        }
        if (effect < minDist) {
            effect = minDist;
        }
        effect = 1f - (effect - minDist) / (2f * minDist);
        Vector3 localUp = new Vector3(0f, 1f, 0f);
        // This is world up expressed in local axes. Its angle to local Y is the tilt of the prop
        // axis from vertical.
        localUp = transform.InverseTransformDirection(localUp);
        Vector3 worldUp = new Vector3(0f, 1f, 0f);
        float angle = Vector3.Angle(localUp, worldUp);
        // With a tilt between 30 and 150 degrees, thrust and tPos come back unchanged. Both
        // near-upright and near-inverted props get the effect.
        if (Math.Abs(angle) > 30f && Math.Abs(angle) < 150f) {
            return thrust;
        }
        thrust += (groundLiftCoef - 1f) * thrust * effect;
        // Shifts the force point along the horizontal part of world up by 10% of the radius,
        // scaled by the disturbance coefficient and the effect. The Y offset is reset to 0.
        tPos.x = tPos.x + localUp.x * radius * 0.1f * groundDisturbanceCoef * effect;
        tPos.y = 0f;
        tPos.z = tPos.z + localUp.z * radius * 0.1f * groundDisturbanceCoef * effect;
        return thrust;
    }

    /// <summary>
    /// Moves the force point against the horizontal part of world up by radius times
    /// propConningCoef. It is skipped for tilts between 60 and 120 degrees or when the coefficient
    /// is 0.
    /// </summary>
    internal virtual void computeConningAtPos(ref Vector3 tPos) {
        if (propConningCoef == 0f) {
            return;
        }
        if (groundLiftCoef < 1f) {
            groundLiftCoef = 1f;
        }
        float radius = propDiamInch * 0.025f * 0.5f;
        Vector3 localUp = new Vector3(0f, 1f, 0f);
        localUp = transform.InverseTransformDirection(localUp);
        Vector3 worldUp = new Vector3(0f, 1f, 0f);
        float angle = Vector3.Angle(localUp, worldUp);
        if (Math.Abs(angle) > 60f && Math.Abs(angle) < 120f) {
            return;
        }
        tPos.x = tPos.x - localUp.x * radius * propConningCoef;
        tPos.y = 0f;
        tPos.z = tPos.z - localUp.z * radius * propConningCoef;
    }

    /// <summary>
    /// Applies equal and opposite forces along local X at z = ±0.3. The net force is zero, and the
    /// moment about local Y is 0.3 · torque · propTorqCoef. It uses the gearbox mount torque plus
    /// the acceleration term, not propTorque.
    /// </summary>
    public virtual void applyTorqForce() {
        float dir = -1f;
        if (propDirection == 1f) {
            dir = 1f;
        }
        Vector3 pos1 = new Vector3(0f, 0f, 0.3f);
        float torque = 1f * adjustAccelerationPropTorque(propMountTorque);
        Vector3 force1 = new Vector3(-dir * torque * 0.5f * propTorqCoef, 0f, 0f);
        mctx.body.AddForceAtPosition(transform.TransformDirection(force1), transform.TransformPoint(pos1));
        Vector3 pos2 = new Vector3(0f, 0f, -0.3f);
        Vector3 force2 = new Vector3(dir * torque * 0.5f * propTorqCoef, 0f, 0f);
        mctx.body.AddForceAtPosition(transform.TransformDirection(force2), transform.TransformPoint(pos2));
    }

    public virtual void applyGyroPrecForces(float degSecLimit, float gyroForceMax) {
        // Force scales with the RPM fraction. Example: 0.2 at half of max RPM gives 0.1.
        float gyroForce = gyroForceMax * (propRPM / propMaxRPM);
        float angVel = mctx.localAngularVelocity.z;
        angVel = angVel / Mathf.PI * 180f;
        if (angVel > degSecLimit) {
            angVel = degSecLimit * 0f;
        }
        if (angVel < -degSecLimit) {
            angVel = -degSecLimit * 0f;
        }
        angVel = angVel / degSecLimit * gyroForce;
        // Each rate drives a pair of opposite Y forces at ±1 along one local axis, so only a
        // moment results.
        Vector3 pos1 = new Vector3(0f, 0f, 1f);
        Vector3 force1 = new Vector3(0f, -angVel, 0f);
        mctx.body.AddForceAtPosition(transform.TransformDirection(force1), transform.TransformPoint(pos1));
        Vector3 pos2 = new Vector3(0f, 0f, -1f);
        Vector3 force2 = new Vector3(0f, angVel, 0f);
        mctx.body.AddForceAtPosition(transform.TransformDirection(force2), transform.TransformPoint(pos2));
        // The Y rate is converted to deg/s and clamped to ±degSecLimit. Example: 1 rad/s is 57.3
        // deg/s, which gives 57.3 / 10000 · 0.1 ≈ 0.00057 per force.
        angVel = mctx.localAngularVelocity.y;
        angVel = angVel / Mathf.PI * 180f;
        if (angVel > degSecLimit) {
            angVel = degSecLimit;
        }
        if (angVel < -degSecLimit) {
            angVel = -degSecLimit;
        }
        angVel = angVel / degSecLimit * gyroForce;
        pos1 = new Vector3(1f, 0f, 0f);
        force1 = new Vector3(0f, -angVel, 0f);
        mctx.body.AddForceAtPosition(transform.TransformDirection(force1), transform.TransformPoint(pos1));
        pos2 = new Vector3(-1f, 0f, 0f);
        force2 = new Vector3(0f, angVel, 0f);
        mctx.body.AddForceAtPosition(transform.TransformDirection(force2), transform.TransformPoint(pos2));
    }

    /// <summary>
    /// Damping forces use the body's own transform and rates, not the prop's. They scale with the
    /// shared mctx.rpm, so they fade as the rotor slows. The z and y terms each apply a single
    /// force at local x = 1, which also adds net force. The x term uses an opposed pair at z = ±1
    /// and acts for any non-zero coefficient.
    /// </summary>
    public virtual void applyStabForces() {
        Vector3 localPos = new Vector3();
        Vector3 localForce = new Vector3();
        Vector3 worldPos;
        Vector3 worldForce;
        Vector3 angVel;
        if (propDampCoef > 0f) {
            angVel = mctx.body.angularVelocity;
            angVel = mctx.body.transform.InverseTransformDirection(angVel);
            if (zRotDampCoef > 0f) {
                localPos.Set(1f, 0f, 0f);
                localForce.Set(0f, -angVel.z * zRotDampCoef * propDampCoef * mctx.rpm, 0f);
                worldPos = mctx.body.transform.TransformPoint(localPos);
                worldForce = mctx.body.transform.TransformDirection(localForce);
                mctx.body.AddForceAtPosition(worldForce, worldPos);
            }
            if (yRotDampCoef > 0f) {
                localPos.Set(1f, 0f, 0f);
                localForce.Set(0f, 0f, angVel.y * yRotDampCoef * propDampCoef * mctx.rpm);
                worldPos = mctx.body.transform.TransformPoint(localPos);
                worldForce = mctx.body.transform.TransformDirection(localForce);
                mctx.body.AddForceAtPosition(worldForce, worldPos);
            }
            if (xRotDampCoef != 0f) {
                localPos.Set(0f, 0f, 1f);
                localForce.Set(0f, angVel.x * xRotDampCoef * propDampCoef * 0.5f * mctx.rpm, 0f);
                worldPos = mctx.body.transform.TransformPoint(localPos);
                worldForce = mctx.body.transform.TransformDirection(localForce);
                mctx.body.AddForceAtPosition(worldForce, worldPos);
                localPos.Set(0f, 0f, -1f);
                localForce.Set(0f, -angVel.x * xRotDampCoef * propDampCoef * 0.5f * mctx.rpm, 0f);
                worldPos = mctx.body.transform.TransformPoint(localPos);
                worldForce = mctx.body.transform.TransformDirection(localForce);
                mctx.body.AddForceAtPosition(worldForce, worldPos);
            }
        }
    }

    /// <summary>
    /// Reads the same rates as applyGyroPrecForces, but swaps the pairs. The Z rate acts on the
    /// pair at x = ±1, and the Y rate on the pair at z = ±1, with the signs reversed. It is called
    /// with the magnitude of a negative propPrecessionForce.
    /// </summary>
    public virtual void applyGyroStabForces(float degSecLimit, float gyroForceMax) {
        float gyroForce = gyroForceMax * (propRPM / propMaxRPM);
        float angVel = mctx.localAngularVelocity.z;
        angVel = angVel / Mathf.PI * 180f;
        if (angVel > degSecLimit) {
            angVel = degSecLimit * 0f;
        }
        if (angVel < -degSecLimit) {
            angVel = -degSecLimit * 0f;
        }
        angVel = angVel / degSecLimit * gyroForce;
        Vector3 pos1 = new Vector3(1f, 0f, 0f);
        Vector3 force1 = new Vector3(0f, -angVel, 0f);
        mctx.body.AddForceAtPosition(transform.TransformDirection(force1), transform.TransformPoint(pos1));
        Vector3 pos2 = new Vector3(-1f, 0f, 0f);
        Vector3 force2 = new Vector3(0f, angVel, 0f);
        mctx.body.AddForceAtPosition(transform.TransformDirection(force2), transform.TransformPoint(pos2));
        angVel = mctx.localAngularVelocity.y;
        angVel = angVel / Mathf.PI * 180f;
        if (angVel > degSecLimit) {
            angVel = degSecLimit;
        }
        if (angVel < -degSecLimit) {
            angVel = -degSecLimit;
        }
        angVel = angVel / degSecLimit * gyroForce;
        pos1 = new Vector3(0f, 0f, 1f);
        force1 = new Vector3(0f, angVel, 0f);
        mctx.body.AddForceAtPosition(transform.TransformDirection(force1), transform.TransformPoint(pos1));
        pos2 = new Vector3(0f, 0f, -1f);
        force2 = new Vector3(0f, -angVel, 0f);
        mctx.body.AddForceAtPosition(transform.TransformDirection(force2), transform.TransformPoint(pos2));
    }
}
