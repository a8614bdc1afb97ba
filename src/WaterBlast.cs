/*
 * Turns a legacy particle emitter for water spray on and off each frame from one control axis,
 * scaled by frame rate. Mode 0 drives emission and upward speed from the axis and, on boats, fades
 * them out as the propeller rises above the water. Mode 1 drives emission from the axis and
 * particle energy from body speed. Mode 2 only toggles emission, and only when the control source
 * is non-zero.
 */
using UnityEngine;

public class WaterBlast : MonoBehaviour
{
	private void Start()
	{
		this.ctx = Context.getContext();
		this.mctx = base.transform.root.gameObject.GetComponent<ModelContext>();
		this.pe = base.GetComponent<ParticleEmitter>();
		this.pa = base.GetComponent<ParticleAnimator>();
		if (this.pe == null)
		{
			return;
		}
		if (this.pa == null)
		{
			return;
		}
		// Emission starts off and is enabled only from Update.
		this.pe.emit = false;
	}

	private void Update()
	{
		if (this.ctx == null)
		{
			return;
		}
		if (this.ctx.ctl == null)
		{
			return;
		}
		if (this.mctx == null)
		{
			return;
		}
		if (this.pe == null)
		{
			return;
		}
		if (this.pa == null)
		{
			return;
		}
		float axis = this.ctx.ctl.getAxis(this.throttleChannel);
		if (this.reverse)
		{
			axis = -axis;
		}
		// Maps the axis from -1..1 to 0..1, so -1 gives 0 and 0 gives 0.5.
		axis = (axis + 1f) / 2f;
		float fpsFactor = this.ctx.fps1;
		if (fpsFactor > 60f)
		{
			fpsFactor = 60f;
		}
		// This frame-rate factor is capped at 1; 30 fps gives 0.5.
		fpsFactor /= 60f;
		if (this.mode == 0f)
		{
			this.maxEmission = this.maxEmission1 * fpsFactor;
			this.maxEnergy = this.maxEnergy1 * fpsFactor;
			this.maxVelocity = this.maxVelocity1 * fpsFactor;
			if (this.mctx.getMType() == Context.M_BOAT)
			{
				// The propeller's height above the water, capped at 0.1, fades the spray to zero,
				// so a height of 0.05 gives a factor of 0.5. At or below the water the axis is
				// unchanged.
				float propHeight = this.mctx.getPropLevel() - this.mctx.getWaterLevel();
				if (propHeight > 0f)
				{
					float fadeHeight = 0.1f;
					if (propHeight > fadeHeight)
					{
						propHeight = fadeHeight;
					}
					float fade = 1f - propHeight / fadeHeight;
					axis *= fade;
				}
			}
			this.pa.force = new Vector3(0f, -1.81f, 0f);
			this.pe.maxEmission = this.maxEmission * axis;
			this.pe.localVelocity = new Vector3(0f, this.maxVelocity * axis, 0f);
			// Below 10 particles the emission is raised to 30.
			if (this.pe.maxEmission < 10f)
			{
				this.pe.maxEmission = 30f;
			}
			if (axis > 0.01f)
			{
				this.pe.emit = true;
			}
			else
			{
				this.pe.emit = false;
			}
		}
		if (this.mode == 1f)
		{
			this.maxEmission = this.maxEmission2 * fpsFactor;
			this.maxEnergy = this.maxEnergy2 * fpsFactor;
			this.maxVelocity = this.maxVelocity2 * fpsFactor;
			float speed = this.mctx.body.velocity.magnitude;
			float maxSpeed = 5f;
			if (speed > maxSpeed)
			{
				speed = maxSpeed;
			}
			if (speed > 0.1f)
			{
				this.pe.emit = true;
			}
			else
			{
				this.pe.emit = false;
			}
			// The energy factor falls from 2 at rest to 1 at speed 5 or more. The throttle test
			// below overrides the speed-based emit choice.
			float energyFactor = 1f - (speed - 5f) / maxSpeed;
			this.pe.maxEnergy = this.maxEnergy * energyFactor;
			this.pe.maxEmission = this.maxEmission * axis;
			this.pe.localVelocity = new Vector3(0f, 0f, 0f);
			if (axis > 0.1f)
			{
				this.pe.emit = true;
			}
			else
			{
				this.pe.emit = false;
			}
		}
		if (this.mode == 2f && this.ctx.getGX().getControlSource() != 0f)
		{
			if (axis > 0.01f)
			{
				this.pe.emit = true;
			}
			else
			{
				this.pe.emit = false;
			}
		}
	}

	private Context ctx;

	private ModelContext mctx;

	private bool reverse;

	private ParticleEmitter pe;

	private ParticleAnimator pa;

	private int throttleChannel = 3;

	private float maxEmission1 = 500f;

	private float maxVelocity1 = 12f;

	public float maxEnergy1 = 3f;

	private float maxEmission2 = 30f;

	private float maxVelocity2;

	public float maxEnergy2 = 3f;

	private float maxEmission;

	public float maxEnergy;

	private float maxVelocity;

	public float mode;
}
