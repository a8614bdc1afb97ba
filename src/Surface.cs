/*
 * Turns the motion of one flat surface through the air into lift and drag on the model's shared
 * rigidbody, once per physics step. Start measures the mesh footprint and finds the ModelContext
 * on the root object, and FixedUpdate does nothing until that context exists. Each step,
 * updateForces derives airflow from how far the footprint centre moved since the previous step and
 * from the context's wind. It converts that airflow to a signed angle of attack, reads lift and
 * drag factors from the angle tables and applies both forces. The previous position and the lift
 * direction are the only values carried from one step to the next.
 */
using System;
using UnityEngine;

public class Surface : MonoBehaviour
{
	private void Start()
	{
		this.getMeshInfo();
		this.mctx = base.transform.root.gameObject.GetComponent<ModelContext>();
	}

	private void FixedUpdate()
	{
		if (this.mctx == null)
		{
			return;
		}
		this.i++;
		this.updateForces();
	}

	private void updateForces()
	{
		this.pt = this.centerMove;
		this.pt = base.transform.TransformPoint(this.pt);
		if (this.mctx.getWind() != null)
		{
			this.windVect = this.mctx.getWind().getWindVect(this.pt);
		}
		// Inside FixedUpdate, Time.deltaTime reports the fixed step; the 0.01 floor limits the
		// speed that a very short step could produce.
		float dt = Time.deltaTime;
		if (dt < 0.01f)
		{
			dt = 0.01f;
		}
		// A ptOld.x of 999 marks the first step: no earlier point exists, so worldSpeedVect keeps
		// its zero default.
		if (this.ptOld.x != 999f)
		{
			// Airflow is the reverse of the centre's displacement per second, minus the wind.
			// Moving 0.2 along +z in a 0.02 s step gives (0,0,-10) before wind.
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
		// This is the flow's elevation above the local x-z plane in degrees. A zero flow
		// normalizes to zero and gives 0°.
		this.alfaDeg = -(float)Math.Asin(this.localSpeedVectNorml.y) / this.oneDeg;
		float flowAxis = this.localSpeedVect.z;
		if (Math.Abs(this.localSpeedVect.x) > Math.Abs(this.localSpeedVect.z))
		{
			flowAxis = this.localSpeedVect.x;
		}
		// The larger horizontal component decides whether the flow comes from behind. If it does,
		// the angle is mirrored past 90° to cover -180..180, so 30° becomes 150° and -30° becomes
		// -150°.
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
		// alfa90 folds the angle back into -90..90 (150 becomes -30) and is used only to scale the
		// lift position offset.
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
		// Near ±90° the flow lies almost along local up, the cross products degenerate, and the
		// previous lift direction is kept (initially local up).
		if (Math.Abs(this.attackAngle) < 89.9f || Math.Abs(this.attackAngle) > 90.1f)
		{
			// Negated, the double cross product equals up minus its projection on the flow, so
			// lift points along the part of local up that is perpendicular to the airflow.
			this.vect1 = Vector3.Cross(this.localSpeedVectNorml, Vector3.up);
			this.localLiftVect = Vector3.Cross(this.localSpeedVectNorml, this.vect1);
			this.localLiftVect = -this.localLiftVect;
		}
		this.localDragVect = this.localSpeedVect;
		// The offset scale falls linearly from 1 at 0° to 0 at ±90°, giving 0.5 at 45°. A lock
		// value of exactly 1 keeps it at 1 on that axis.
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
		// Both forces scale with area and the square of airspeed. For example, wingSize 0.5,
		// airspeed 10, unit coefficients and 10° (table value 0.8) give lift 0.5·100·0.3·0.8 = 12.
		// The induced term adds a constant 0.3·0.04 = 0.012 to the drag factor.
		this.lift = this.wingSize * this.mySpeedMs * this.mySpeedMs * liftFactor * liftCoefV;
		this.drag = this.wingSize * this.mySpeedMs * this.mySpeedMs * (dragFactor * dragCoefV + inducedDragFactor * 0.04f);
		this.localLiftVect.Normalize();
		this.localDragVect.Normalize();
		this.localLiftVect *= this.lift;
		this.localDragVect *= this.drag;
		// Scaling by zero means both forces are applied at the transform's local origin.
		this.localLiftPos *= 0f;
		this.worldLiftPos = base.transform.TransformPoint(this.localLiftPos);
		this.worldLiftVect = base.transform.TransformDirection(this.localLiftVect);
		this.worldDragVect = base.transform.TransformDirection(this.localDragVect);
		this.mctx.body.AddForceAtPosition(this.worldLiftVect, this.worldLiftPos);
		this.mctx.body.AddForceAtPosition(this.worldDragVect, this.worldLiftPos);
	}

	/// <summary>
	/// Because the extents start from sentinel values, this gives meaningful results only on its
	/// first call.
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
		// The vertical extent is discarded, so the centre lies on local y = 0 and the surface
		// counts as flat.
		this.lY = this.hY;
		this.lY = 0f;
		this.hY = 0f;
		// For example, x from -1 to 3 and z from 0 to 0.4 give centerMove (1,0,0.2), lX -2, hX 2,
		// lZ -0.2, hZ 0.2 and wingSize 4·0.4 = 1.6.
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
	/// Interpolates linearly in the table for the angle's magnitude, then restores the sign. 12°
	/// lies between 10° (0.8) and 16° (0.7) and gives about 0.767, while -12° gives -0.767. Each
	/// table must start at 0 so that a lower neighbour always exists. At exactly 180° no index is
	/// larger, so the result is 0.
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
	/// Drag carries no sign, so its results stay non-negative. 45° lies between 30° (0.6) and 50°
	/// (1.3) and gives 0.6 + 15·0.035 = 1.125. Only the negative branch clamps; any angle past the
	/// last index returns 0.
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

	private float wingSize;

	private float lX = 9999f;

	private float hX = -9999f;

	private float lZ = 9999f;

	private float hZ = -9999f;

	private float lY = 9999f;

	private float hY = -9999f;

	private Vector3 centerMove = default(Vector3);

	/// <summary>
	/// The angle tables run in degrees from 0 to 180 and mirror around 90°. Each index array must
	/// ascend from 0 and match its data array in length.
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

	private Vector3 localLiftVect = new Vector3(0f, 1f, 0f);

	private Vector3 worldLiftVect;

	private Vector3 localDragVect;

	private Vector3 worldDragVect;

	private Vector3 vect1;

	private float liftCoef = 1f;

	private float dragCoef = 1f;

	private float inducedDragCoef = 1f;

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

	private Vector3 windVect = default(Vector3);

	private float[] lInd;

	private float[] lData;
}
