/*
 * Applies the same flow-based lift and drag as a plain wing surface and can add extra lift from a
 * named propeller's wash. Start measures the mesh footprint, scales its area by wingSizeCoef and
 * looks up the propeller by name. FixedUpdate repeats that lookup every step, runs updateForces
 * for motion and wind, then runs updatePropForces when washCoef is above zero. Both force passes
 * write the same angle, speed and direction fields, so the second pass overwrites what the first
 * left behind. A lift direction kept for near-vertical flow can therefore come from either pass. A
 * small ring buffer of vectors is also kept.
 */
using System;
using UnityEngine;

public class Surface1 : MonoBehaviour
{
	private void Start()
	{
		this.mctx = base.transform.root.gameObject.GetComponent<ModelContext>();
		this.getMeshInfo();
		// Area scaling happens once, after measurement, so later changes to wingSizeCoef have no
		// effect; an area of 1.6 with a coefficient of 0.5 gives 0.8.
		this.wingSize = this.wingSize * this.wingSizeCoef;
		// GameObject.Find returns an active object of that name from anywhere in the scene, which
		// may belong to another model. If none is found, prop stays null.
		this.propObject = GameObject.Find(this.propObjectName);
		if (this.propObject != null)
		{
			this.prop = this.propObject.GetComponent<Propeller1>();
		}
	}

	private void FixedUpdate()
	{
		if (this.mctx == null)
		{
			return;
		}
		this.i++;
		// The lookup repeats every step. When it finds nothing, prop keeps the last component
		// found.
		this.propObject = GameObject.Find(this.propObjectName);
		if (this.propObject != null)
		{
			this.prop = this.propObject.GetComponent<Propeller1>();
		}
		if (this.prop == null && Context.debugFlag)
		{
			Debug.Log("name " + base.gameObject.name + " prop is null !!!" + this.i);
		}
		// Order matters here: updatePropForces reuses and overwrites the fields that updateForces
		// set, so the motion forces must be computed first.
		this.updateForces();
		if (this.washCoef > 0f)
		{
			this.updatePropForces();
		}
	}

	/// <summary>
	/// This is a ring buffer of vnum vectors, created on first use. vind is the next slot to write
	/// and wraps to 0 after vnum - 1, while vcnt counts every write ever made.
	/// </summary>
	private void addVect(Vector3 v)
	{
		if (this.vects == null)
		{
			this.vects = new Vector3[this.vnum];
		}
		this.vects[this.vind] = v;
		this.vind++;
		this.vcnt++;
		if (this.vind > this.vnum - 1)
		{
			this.vind = 0;
		}
	}

	/// <summary>
	/// Returns the j-th most recent vector, with j clamped to 1..vnum and reset to 1 when fewer
	/// than j vectors have been stored. With vnum 100, vind 2 and j 5 give index -3, which reads
	/// slot 97. At least one addVect must come first, since it creates the array.
	/// </summary>
	private Vector3 getVect(int j)
	{
		if (j < 1)
		{
			j = 1;
		}
		if (j > this.vnum)
		{
			j = this.vnum;
		}
		int index = 0;
		if (j > this.vcnt)
		{
			j = 1;
		}
		index = this.vind - j;
		if (index >= 0)
		{
			return this.vects[index];
		}
		return this.vects[this.vnum + index];
	}

	/// <summary>
	/// Treats the propeller's world lift vector as airflow over this surface, reversed and scaled
	/// by the propeller's wash coefficient and by washCoef, and applies lift only. No previous
	/// position is needed, so the wash acts from the first step.
	/// </summary>
	private void updatePropForces()
	{
		if (this.prop == null)
		{
			return;
		}
		// A negative thrust skips the wash for this step.
		if (this.prop.thrust < 0f)
		{
			return;
		}
		this.thrustVect = -this.prop.propWashCoef * this.washCoef * this.prop.worldLiftVect;
		this.localSpeedVect = base.transform.InverseTransformDirection(this.thrustVect);
		this.localSpeedVectNorml = this.localSpeedVect;
		this.localSpeedVectNorml.Normalize();
		this.alfaDeg = -(float)Math.Asin(this.localSpeedVectNorml.y) / this.oneDeg;
		float flowAxis = this.localSpeedVect.z;
		if (Math.Abs(this.localSpeedVect.x) > Math.Abs(this.localSpeedVect.z))
		{
			flowAxis = this.localSpeedVect.x;
		}
		if (Math.Sign(flowAxis) < 0)
		{
			if (this.alfaDeg > 0f)
			{
				this.alfaDeg = 90f + (90f - this.alfaDeg);
			}
			else
			{
				this.alfaDeg = -(180f + this.alfaDeg);
			}
		}
		this.attackAngle = -this.alfaDeg;
		this.alfa90 = this.attackAngle;
		if (this.attackAngle > 90f)
		{
			this.alfa90 = -180f + this.attackAngle;
		}
		else if (this.attackAngle < -90f)
		{
			this.alfa90 = 180f + this.attackAngle;
		}
		// When the wash flow is near ±90°, the lift direction left by updateForces is reused.
		if (Math.Abs(this.attackAngle) < 89.9f || Math.Abs(this.attackAngle) > 90.1f)
		{
			this.vect1 = Vector3.Cross(this.localSpeedVectNorml, Vector3.up);
			this.localLiftVect = Vector3.Cross(this.localSpeedVectNorml, this.vect1);
			this.localLiftVect = -this.localLiftVect;
		}
		this.localDragVect = this.localSpeedVect;
		float alfaCoefX = 1f - Math.Abs(this.alfa90) / 90f;
		float alfaCoefZ = alfaCoefX;
		if (this.liftPosXLocked == 1f)
		{
			alfaCoefX = 1f;
		}
		if (this.liftPosZLocked == 1f)
		{
			alfaCoefZ = 1f;
		}
		this.localLiftPos = new Vector3(this.localSpeedVectNorml.x, 0f, this.localSpeedVectNorml.z);
		this.localLiftPos.Normalize();
		this.localLiftPos.x = -this.localLiftPos.x * this.lX * alfaCoefX * this.liftPosXCoef + this.centerMove.x;
		this.localLiftPos.y = 0f;
		this.localLiftPos.z = -this.localLiftPos.z * this.lZ * alfaCoefZ * this.liftPosZCoef + this.centerMove.z;
		float liftCoefV = this.getLiftCoefV4(this.attackAngle);
		// Airspeed here is the wash vector's length, so a length of 5 gives lift
		// 25·wingSize·0.3·liftCoef·table value, applied at the transform's local origin.
		this.mySpeedMs = this.localSpeedVect.magnitude;
		float liftFactor = this.liftCoef * 0.3f * this.mctx.liftCoef;
		this.lift = this.wingSize * this.mySpeedMs * this.mySpeedMs * liftFactor * liftCoefV;
		this.localLiftVect.Normalize();
		this.localDragVect.Normalize();
		this.localLiftVect *= this.lift;
		this.localLiftPos *= 0f;
		this.worldLiftPos = base.transform.TransformPoint(this.localLiftPos);
		this.worldLiftVect = base.transform.TransformDirection(this.localLiftVect);
		this.mctx.body.AddForceAtPosition(this.worldLiftVect, this.worldLiftPos);
	}

	private void updateForces()
	{
		this.pt = this.centerMove;
		this.pt = base.transform.TransformPoint(this.pt);
		if (this.mctx.getWind() != null)
		{
			this.windVect = this.mctx.getWind().getWindVect(this.pt);
		}
		float dt = Time.deltaTime;
		if (dt < 0.01f)
		{
			dt = 0.01f;
		}
		// On the first step (ptOld.x of 999) the flow stays zero. After that, the flow is minus
		// the displacement per second, minus the wind, with the step floored at 0.01 s. Moving 0.2
		// along +z over 0.02 s gives (0,0,-10).
		if (this.ptOld.x != 999f)
		{
			this.worldSpeedVect = -(this.pt - this.ptOld) / dt;
			this.worldSpeedVect -= this.windVect;
		}
		else
		{
			this.ptOld = this.pt;
		}
		this.ptOld = this.pt;
		this.localSpeedVect = base.transform.InverseTransformDirection(this.worldSpeedVect);
		this.localSpeedVectNorml = this.localSpeedVect;
		this.localSpeedVectNorml.Normalize();
		// The flow's elevation in degrees is mirrored to cover -180..180 when the flow comes from
		// behind: 30° becomes 150° and -30° becomes -150°.
		this.alfaDeg = -(float)Math.Asin(this.localSpeedVectNorml.y) / this.oneDeg;
		float flowAxis = this.localSpeedVect.z;
		if (Math.Abs(this.localSpeedVect.x) > Math.Abs(this.localSpeedVect.z))
		{
			flowAxis = this.localSpeedVect.x;
		}
		if (Math.Sign(flowAxis) < 0)
		{
			if (this.alfaDeg > 0f)
			{
				this.alfaDeg = 90f + (90f - this.alfaDeg);
			}
			else
			{
				this.alfaDeg = -(180f + this.alfaDeg);
			}
		}
		this.attackAngle = -this.alfaDeg;
		this.alfa90 = this.attackAngle;
		if (this.attackAngle > 90f)
		{
			this.alfa90 = -180f + this.attackAngle;
		}
		else if (this.attackAngle < -90f)
		{
			this.alfa90 = 180f + this.attackAngle;
		}
		// Lift points along the part of local up that is perpendicular to the flow. Near ±90° that
		// direction is undefined, so the previous one stays.
		if (Math.Abs(this.attackAngle) < 89.9f || Math.Abs(this.attackAngle) > 90.1f)
		{
			this.vect1 = Vector3.Cross(this.localSpeedVectNorml, Vector3.up);
			this.localLiftVect = Vector3.Cross(this.localSpeedVectNorml, this.vect1);
			this.localLiftVect = -this.localLiftVect;
		}
		this.localDragVect = this.localSpeedVect;
		float alfaCoefX = 1f - Math.Abs(this.alfa90) / 90f;
		float alfaCoefZ = alfaCoefX;
		if (this.liftPosXLocked == 1f)
		{
			alfaCoefX = 1f;
		}
		if (this.liftPosZLocked == 1f)
		{
			alfaCoefZ = 1f;
		}
		this.localLiftPos = new Vector3(this.localSpeedVectNorml.x, 0f, this.localSpeedVectNorml.z);
		this.localLiftPos.Normalize();
		this.localLiftPos.x = -this.localLiftPos.x * this.lX * alfaCoefX * this.liftPosXCoef + this.centerMove.x;
		this.localLiftPos.y = 0f;
		this.localLiftPos.z = -this.localLiftPos.z * this.lZ * alfaCoefZ * this.liftPosZCoef + this.centerMove.z;
		float liftCoefV = this.getLiftCoefV4(this.attackAngle);
		float dragCoefV = this.getDragCoefV4(this.attackAngle);
		this.mySpeedMs = this.localSpeedVect.magnitude;
		float liftFactor = this.liftCoef * 0.3f * this.mctx.liftCoef;
		float dragFactor = this.dragCoef * 0.3f * this.mctx.dragCoef;
		float inducedDragFactor = this.inducedDragCoef * 0.3f * this.mctx.inducedDragCoef;
		// For example, wingSize 0.5, airspeed 10, unit coefficients and table value 0.8 give lift
		// 12. Drag adds a constant 0.012 induced term to 0.3 times the drag table value.
		this.lift = this.wingSize * this.mySpeedMs * this.mySpeedMs * liftFactor * liftCoefV;
		this.drag = this.wingSize * this.mySpeedMs * this.mySpeedMs * (dragFactor * dragCoefV + inducedDragFactor * 0.04f);
		this.localLiftVect.Normalize();
		this.localDragVect.Normalize();
		this.localLiftVect *= this.lift;
		this.localDragVect *= this.drag;
		this.localLiftPos *= 0f;
		this.worldLiftPos = base.transform.TransformPoint(this.localLiftPos);
		this.worldLiftVect = base.transform.TransformDirection(this.localLiftVect);
		this.worldDragVect = base.transform.TransformDirection(this.localDragVect);
		this.mctx.body.AddForceAtPosition(this.worldLiftVect, this.worldLiftPos);
		this.mctx.body.AddForceAtPosition(this.worldDragVect, this.worldLiftPos);
	}

	/// <summary>
	/// Finds the mesh's local bounding box and drops its height. For example, x from -1 to 3 and z
	/// from 0 to 0.4 give centerMove (1,0,0.2), half-extents ±2 and ±0.2, and area 1.6. Because the
	/// extents start from sentinels, only the first call is meaningful.
	/// </summary>
	private void getMeshInfo()
	{
		MeshFilter meshFilter = base.GetComponent<MeshFilter>();
		Mesh sharedMesh = meshFilter.sharedMesh;
		Vector3[] vertices = sharedMesh.vertices;
		int vertexCount = sharedMesh.vertexCount;
		for (int i = 0; i < vertexCount; i++)
		{
			if (vertices[i].x < this.lX)
			{
				this.lX = vertices[i].x;
			}
			if (vertices[i].x > this.hX)
			{
				this.hX = vertices[i].x;
			}
			if (vertices[i].y < this.lY)
			{
				this.lY = vertices[i].y;
			}
			if (vertices[i].y > this.hY)
			{
				this.hY = vertices[i].y;
			}
			if (vertices[i].z < this.lZ)
			{
				this.lZ = vertices[i].z;
			}
			if (vertices[i].z > this.hZ)
			{
				this.hZ = vertices[i].z;
			}
		}
		this.lY = this.hY;
		this.lY = 0f;
		this.hY = 0f;
		this.centerMove.x = (this.lX + this.hX) / 2f;
		this.centerMove.y = (this.lY + this.hY) / 2f;
		this.centerMove.z = (this.lZ + this.hZ) / 2f;
		this.lX -= this.centerMove.x;
		this.hX -= this.centerMove.x;
		this.lY -= this.centerMove.y;
		this.hY -= this.centerMove.y;
		this.lZ -= this.centerMove.z;
		this.hZ -= this.centerMove.z;
		this.wingSize = (this.hX - this.lX) * (this.hZ - this.lZ);
	}

	/// <summary>
	/// Interpolates linearly on the angle's magnitude and restores the sign: 12° gives about 0.767
	/// and -12° about -0.767. At 180° the result is 0 because no index is larger.
	/// </summary>
	private float getLiftCoefV4(float angle)
	{
		this.lInd = this.customLiftIndex180Pos;
		this.lData = this.customLiftData180Pos;
		float sign = 1f;
		if (angle < 0f)
		{
			sign = -1f;
			angle = -angle;
			this.lInd = this.customLiftIndex180Neg;
			this.lData = this.customLiftData180Neg;
		}
		if (angle < 0f)
		{
			angle = 0f;
		}
		if (angle > 180f)
		{
			angle = 180f;
		}
		float res = 0f;
		int i = 0;
		while (i < this.lInd.Length)
		{
			if (angle < this.lInd[i])
			{
				float slope = (this.lData[i] - this.lData[i - 1]) / (this.lInd[i] - this.lInd[i - 1]);
				res = this.lData[i - 1] + (angle - this.lInd[i - 1]) * slope;
				return res * sign;
			}
			i++;
		}
		return res * sign;
	}

	/// <summary>
	/// Looks up drag without a sign: 45° gives 0.6 + 15·0.035 = 1.125. Positive angles are not
	/// clamped, but any angle past the last index returns 0.
	/// </summary>
	private float getDragCoefV4(float angle)
	{
		this.lInd = this.customDragIndex180Pos;
		this.lData = this.customDragData180Pos;
		if (angle < 0f)
		{
			angle = -angle;
			this.lInd = this.customDragIndex180Neg;
			this.lData = this.customDragData180Neg;
			if (angle < 0f)
			{
				angle = 0f;
			}
			if (angle > 180f)
			{
				angle = 180f;
			}
		}
		float res = 0f;
		int i = 0;
		while (i < this.lInd.Length)
		{
			if (angle < this.lInd[i])
			{
				float slope = (this.lData[i] - this.lData[i - 1]) / (this.lInd[i] - this.lInd[i - 1]);
				return this.lData[i - 1] + (angle - this.lInd[i - 1]) * slope;
			}
			i++;
		}
		return res;
	}

	public string propObjectName = "propeller1";

	private GameObject propObject;

	private Propeller1 prop;

	/// <summary>
	/// Zero disables the wash pass. The value scales the wash airflow linearly and therefore the
	/// lift quadratically.
	/// </summary>
	public float washCoef = 0f;

	private float wingSize;

	private float lX = 9999f;

	private float hX = -9999f;

	private float lZ = 9999f;

	private float hZ = -9999f;

	private float lY = 9999f;

	private float hY = -9999f;

	private Vector3 centerMove = default(Vector3);

	/// <summary>
	/// Tables are in degrees from 0 to 180 and mirror around 90°. Each index array must start at 0,
	/// ascend, and match its data array in length.
	/// </summary>
	private float[] customLiftIndex180Pos = new float[]
	{
		0f,
		5f,
		10f,
		16f,
		20f,
		25f,
		30f,
		45f,
		50f,
		60f,
		80f,
		90f,
		100f,
		120f,
		130f,
		135f,
		150f,
		155f,
		160f,
		164f,
		170f,
		175f,
		180f
	};

	private float[] customLiftData180Pos = new float[]
	{
		0f,
		0.49f,
		0.8f,
		0.7f,
		0.75f,
		0.85f,
		1f,
		1.1f,
		1.05f,
		0.9f,
		0.35f,
		0f,
		0.35f,
		0.9f,
		1.05f,
		1.1f,
		1f,
		0.85f,
		0.75f,
		0.7f,
		0.8f,
		0.49f,
		0f
	};

	private float[] customDragIndex180Pos = new float[]
	{
		0f,
		10f,
		11f,
		20f,
		25f,
		30f,
		50f,
		60f,
		70f,
		80f,
		90f,
		100f,
		110f,
		120f,
		130f,
		150f,
		155f,
		160f,
		169f,
		170f,
		180f
	};

	private float[] customDragData180Pos = new float[]
	{
		0f,
		0.02f,
		0.11f,
		0.3f,
		0.4f,
		0.6f,
		1.3f,
		1.5f,
		1.7f,
		1.8f,
		1.81f,
		1.8f,
		1.7f,
		1.5f,
		1.3f,
		0.6f,
		0.4f,
		0.3f,
		0.11f,
		0.02f,
		0f
	};

	private float[] customLiftIndex180Neg = new float[]
	{
		0f,
		5f,
		10f,
		16f,
		20f,
		25f,
		30f,
		45f,
		50f,
		60f,
		80f,
		90f,
		100f,
		120f,
		130f,
		135f,
		150f,
		155f,
		160f,
		164f,
		170f,
		175f,
		180f
	};

	private float[] customLiftData180Neg = new float[]
	{
		0f,
		0.49f,
		0.8f,
		0.7f,
		0.75f,
		0.85f,
		1f,
		1.1f,
		1.05f,
		0.9f,
		0.35f,
		0f,
		0.35f,
		0.9f,
		1.05f,
		1.1f,
		1f,
		0.85f,
		0.75f,
		0.7f,
		0.8f,
		0.49f,
		0f
	};

	private float[] customDragIndex180Neg = new float[]
	{
		0f,
		10f,
		11f,
		20f,
		25f,
		30f,
		50f,
		60f,
		70f,
		80f,
		90f,
		100f,
		110f,
		120f,
		130f,
		150f,
		155f,
		160f,
		169f,
		170f,
		180f
	};

	private float[] customDragData180Neg = new float[]
	{
		0f,
		0.02f,
		0.11f,
		0.3f,
		0.4f,
		0.6f,
		1.3f,
		1.5f,
		1.7f,
		1.8f,
		1.81f,
		1.8f,
		1.7f,
		1.5f,
		1.3f,
		0.6f,
		0.4f,
		0.3f,
		0.11f,
		0.02f,
		0f
	};

	private Vector3 pt;

	private ModelContext mctx;

	private int i;

	private Vector3 ptOld = new Vector3(999f, 0f, 0f);

	private Vector3 worldSpeedVect;

	private Vector3 localSpeedVect;

	private Vector3 localSpeedVectNorml;

	public float wingSizeCoef = 1f;

	private Vector3 localLiftVect = new Vector3(0f, 1f, 0f);

	private float liftCoef = 1f;

	private float dragCoef = 1f;

	private float inducedDragCoef = 1f;

	private Vector3 worldLiftVect;

	private Vector3 localDragVect;

	private Vector3 worldDragVect;

	private Vector3 vect1;

	private float liftPosXLocked;

	private float liftPosZLocked;

	private float liftPosXCoef = 0.25f;

	private float liftPosZCoef = 0.25f;

	private Vector3 localLiftPos;

	private Vector3 worldLiftPos;

	private float mySpeedMs;

	private float lift;

	private float drag;

	private float oneDeg = 0.017453292f;

	private float alfaDeg;

	private float alfa90;

	private float s1;

	private float attackAngle;

	private int k;

	private Vector3 thrustVect;

	private Vector3[] vects;

	private int vind;

	private int vcnt;

	private int vnum = 100;

	private Vector3 windVect = default(Vector3);

	private float[] lInd;

	private float[] lData;
}
