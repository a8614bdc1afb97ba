/*
 * Drives a model's engine, rotor and crash sounds from the physics state of a ModelControl.
 * setParams must run before loadSound, which picks a clip list and loop flags by mtype and
 * msubtype and builds one SoundResource per buffer. Update then polls every resource until all
 * report ready, and from then on sets pitch and volume each frame through the helicopter or plane
 * routine. A modelCrash value of 2 plays a one-shot crash sound and is moved to 3, which silences
 * the looping sounds afterwards.
 */
using UnityEngine;

public class SoundControl {

	ModelControl mctx;

	string appDataPath=string.Empty;
	string modelDirName=string.Empty;
	float mtype=0;
	float msubtype=0;
	GameObject go;

	/// <summary>
	/// Count of SoundResource entries actually created; only the first NUM_BUFFERS names in
	/// baseNames are loaded.
	/// </summary>
	int NUM_BUFFERS=6;
	
	AudioSource[] asr;
	SoundResource[] sres;
	
	float mode=0;
	string[] baseNames={ "/wavdata/blade.wav",
						 "/wavdata/heli.wav",
						 "/wavdata/idle.wav",
						 "/wavdata/flap.wav",
						 "/wavdata/crash1.wav",
						 "/wavdata/crash2.wav"
	 };


	/// <summary>
	/// Per clip, 1 makes the source loop and 0 plays it once.
	/// </summary>
	int[] playTypes;

	/// <summary>
	/// Latches true once every resource reports ready, after which they are no longer polled.
	/// </summary>
	bool ready=false;
	/// <summary>
	/// Indices into sres matching the order of the helicopter clip list.
	/// </summary>
	int heliBladeSound=0;

	int heliHoverSound=1;
	int heliIdleSound=2;
	int heliFlapSound=3;
	int heliCrash1Sound=4;
	int heliCrash2Sound=5;
	/// <summary>
	/// Blade pitch in degrees above which flap and blade-slap sounds can start.
	/// </summary>
	float bladeStallDeg=6;
	float bladeFlexCoef=1;


	public SoundControl ()
	{
	}

	public void setParams(float mode,ModelControl m,string p1,string p2,GameObject g,float mt,float mts)
	{
		this.mode=mode;
		mctx=m;
		appDataPath=p1;
		modelDirName=p2;
		mtype=mt;
		msubtype=mts;
		go=g;
	}

	public void loadSound() {

		// Any mtype and msubtype pair other than the three below leaves this at 0, so no resources
		// exist and Update returns at once.
		NUM_BUFFERS=0;

		if(mtype==0) {
			NUM_BUFFERS=5;
			asr=new AudioSource[NUM_BUFFERS];
			baseNames=new string[]{ 
						"/wavdata/blade.wav",
						 "/wavdata/heli.wav",
						 "/wavdata/idle.wav",
						 "/wavdata/flap.wav",
						 "/wavdata/crash1.wav",
						 "/wavdata/crash2.wav"
						};


			playTypes=new int[]{1,1,1,1,0,0};
		}

		if(mtype==1 && msubtype==0) {
			NUM_BUFFERS=2;
			asr=new AudioSource[NUM_BUFFERS];

			baseNames=new string[]{ 
						"/wavdata/plane.wav",
						 "/wavdata/crash1.wav"
						};
			playTypes=new int[]{1,0};
		}
		if(mtype==1 && msubtype==1) {
			NUM_BUFFERS=5;
			asr=new AudioSource[NUM_BUFFERS];

			baseNames=new string[]{ 
						"/wavdata/engine.wav",
						 "/wavdata/carmove.wav",
						 "/wavdata/wheeltump.wav",
						 "/wavdata/crash.wav",
						 "/wavdata/idle.wav",
						 "/wavdata/sound1.wav"
				
						};
			playTypes=new int[]{1,1,0,0,1,0};

		}

		ready=false;

		if(NUM_BUFFERS>0) {
			
			sres=new SoundResource[NUM_BUFFERS];
			
			for(int i=0;i<NUM_BUFFERS;i++) {
				sres[i]=new SoundResource();
				// The index i names the resource's child object and sets its audio priority.
				sres[i].init(mode,appDataPath+modelDirName+baseNames[i],playTypes[i],go,i);
				sres[i].loadSound();
			}
		}


	}
	
	public void muteSound(bool m) {
		if(sres==null) {
			return;
		}
		for(int i=0;i<NUM_BUFFERS;i++) {
			sres[i].muteSound(m);
		}
	
	
	}
	
	

	// Update is called once per frame

	public void Update(float fdt) {
		
		if(sres==null) {
			return;
		}


		// isReady advances each resource's loading by one step per call, so it has to be polled
		// every frame until all pass.
		if(!ready) {
			ready=true;
			for(int i=0;i<NUM_BUFFERS;i++) {
				if(!sres[i].isReady()) {
					ready=false;
				}
			}
		}

		if(!ready) {
			
			return;
		}

		
		if(mtype==0) {
			soundCalcHeli(fdt);
		}
		if(mtype==1 && msubtype==0) {
			soundCalcPlane();
		}
		if(mtype==1 && msubtype==1) {
			soundCalcCar();
		}
				
	}

	
	void soundCalcHeli(float fdt) {
		
		// Scaling by fdt turns angular velocity into rotation for this frame; the x and z parts
		// feed the flap thresholds and y is divided back into a rate below.
		Vector3 av=mctx.body.angularVelocity;
		av*=fdt;

		// Every loop starts silent, so any sound a branch does not set stays muted this frame.
		sres[heliHoverSound].setPitchAndGain(1,0);
		sres[heliBladeSound].setPitchAndGain(1,0);
		sres[heliFlapSound].setPitchAndGain(1,0);
		sres[heliIdleSound].setPitchAndGain(1,0);

		float flatPitchRpm=System.Math.Abs(mctx.relativePropPitchDegree);
		float dcRpm=System.Math.Abs(mctx.rpm);
		float hizDelta=flatPitchRpm*0.016f;

		if(hizDelta>0.15f) {
			hizDelta=0.15f;
		}
		if(hizDelta<-0.15f) {
			hizDelta=-0.15f;
		}
		// Pitch load lowers the tone: rpm 1.0 with 5 degrees of pitch gives 1.0 - 0.08 = 0.92, and
		// from 9.375 degrees the drop is capped at 0.15.
		float calcRpm=dcRpm-hizDelta;
		
		// rotor yalpalama etkisi
		float avr=0;
		
		// A zero step becomes 1 and tiny steps are floored so the division stays finite.
		float dt=fdt;
		if(dt==0) {
			dt=1;
		}
		if(dt<0.00001f) {
			dt=0.00001f;
		}
		
		
		avr=av.y/dt;
		// Yaw rate shifts the tone, e.g. 4 rad/s gives 0.06, capped at 0.1 either way.
		float dhdelta=avr*0.015f;
		if(dhdelta>0.1f) {
			dhdelta=0.1f;
		}
		if(dhdelta<-0.1f) {
			dhdelta=-0.1f;
		}
		calcRpm-=dhdelta;


		
		if(calcRpm<0.01) {
			calcRpm=0.01f;
		}

		
		// With throttle hold, the blade sound plays at 0.9 times calcRpm and volume 0.6 once above
		// 0.3, the idle sound at half volume, and hover stays silent.
		if(mctx.ctx.throttleHold==1) {

			if(calcRpm<0.3) {
				sres[heliBladeSound].setPitchAndGain(1,0);
			} else {
				sres[heliBladeSound].setPitchAndGain(calcRpm*0.9f,0.6f);
			}

			sres[heliHoverSound].setPitchAndGain(1,0);
			sres[heliIdleSound].setPitchAndGain(1,0.5f);

		} else {

			// Below 0.1 only the idle sound plays, at pitch 0.95 plus calcRpm, and not at all for
			// planeType 1.
			if(calcRpm<0.1) {
				sres[heliHoverSound].setPitchAndGain(1,0);
				sres[heliBladeSound].setPitchAndGain(1,0);
				sres[heliFlapSound].setPitchAndGain(1,0);	
				
				sres[heliIdleSound].setPitchAndGain(0.95f+calcRpm,0.5f);
				if(mctx.planeType==1) {
					sres[heliIdleSound].setPitchAndGain(1,0);
				}
			} else {
				
				sres[heliHoverSound].setPitchAndGain(calcRpm,1);
				sres[heliBladeSound].setPitchAndGain(calcRpm,0.4f);
				sres[heliIdleSound].setPitchAndGain(1,0);
				sres[heliFlapSound].setPitchAndGain(1,0);

				// flap sesi hem acidan hem rpm den bagli		
				if(calcRpm>0.3 && System.Math.Abs(mctx.relativePropPitchDegree)>bladeStallDeg) {
					// Flap volume grows with the angle past stall, e.g. 9 degrees with a 6 degree
					// stall gives 0.5, reaching 1 at 12 degrees; it also needs roll or pitch
					// rotation this frame of at least 0.002 times bladeFlexCoef.
					if(Mathf.Abs(av.x)>=0.002*bladeFlexCoef || Mathf.Abs(av.z)>=0.002*bladeFlexCoef) {
					float sesDegistir=(Mathf.Abs(mctx.relativePropPitchDegree)-bladeStallDeg)/bladeStallDeg;
					if(sesDegistir>1) {
						sesDegistir=1;
					}
						sres[heliFlapSound].setPitchAndGain(1,sesDegistir);
					}
				}
				// Blade slap needs more than 1.2 times the stall angle (7.2 degrees); its volume
				// is the excess degrees capped at 1, times 0.4.
				if(calcRpm>0.1 && System.Math.Abs(mctx.relativePropPitchDegree)>bladeStallDeg*1.2f) {
					if(Mathf.Abs(av.x)>0.002*bladeFlexCoef || Mathf.Abs(av.z)>0.002*bladeFlexCoef) {
						float sesDegistir=System.Math.Abs(mctx.relativePropPitchDegree)-bladeStallDeg;
						if(sesDegistir>1) {
							sesDegistir=1;
						}
						sres[heliBladeSound].setPitchAndGain(1,sesDegistir*0.4f);
					}
				}
			}
			
			//--------- off rotor acilmis ve throttle 0 durumunda
			if(mctx.modelCrash==4) {
				// Crash state 4 overrides the choices above: only hover plays, its pitch following
				// raw rpm held between 0.001 and 2.
				calcRpm=System.Math.Abs(mctx.rpm);
				if(calcRpm<0.001f) {
					calcRpm=0.001f;
				} 
				if(calcRpm>2) {
					calcRpm=2;
				}
				sres[heliHoverSound].setPitchAndGain(calcRpm,1);
				sres[heliBladeSound].setPitchAndGain(1,0);
				sres[heliFlapSound].setPitchAndGain(1,0);	
				
				sres[heliIdleSound].setPitchAndGain(1,0);
			}
		}

		
		// Crash state 3 mutes all four loops whatever the throttle branch chose.
		if(mctx.modelCrash==3) {
			sres[heliHoverSound].setPitchAndGain(1,0);
			sres[heliBladeSound].setPitchAndGain(1,0);
			sres[heliFlapSound].setPitchAndGain(1,0);	
			
			sres[heliIdleSound].setPitchAndGain(1,0);
		}
		
		// Each source is started only once; on that first call playSource sets volume to 1,
		// overriding the gain set here for that frame.
		sres[heliBladeSound].playSource();
		sres[heliHoverSound].playSource();
		sres[heliIdleSound].playSource();
		sres[heliFlapSound].playSource();
		
		// Moving to state 3 keeps the crash sound to one play and mutes the loops from the next
		// frame.
		if(mctx.modelCrash==2) {
			mctx.modelCrash=3;
			sres[heliCrash1Sound].setPitchAndGain(1,1);
			sres[heliCrash1Sound].playSource();
		}

	}
	
	
	void soundCalcPlane() {

		// With rpm clamped to 0..1, volume is the larger of 0.2 and rpm and pitch is 0.5 plus 1.5
		// times rpm, e.g. rpm 0.6 gives pitch 1.4 and volume 0.6.
		float rpm=mctx.rpm;
		if(rpm<0) {
			rpm=0;
		}
		if(rpm>1) {
			rpm=1;
		}

		float idleRpm=0.2f;
		float calcRpm=rpm-idleRpm;

		if(calcRpm<0) {
			calcRpm=0;
		}
		rpm*=1.5f;

		sres[0].setPitchAndGain(0.5f+rpm,idleRpm+calcRpm);

		
		if(rpm<0.05) {
			if(msubtype==1) {
				sres[0].setPitchAndGain(0.5f+rpm,0);
			}	
			// planeType 1 silences the engine near zero throttle.
			if(mctx.planeType==1) {
				sres[0].setPitchAndGain(1,0);
			}
		}
		if(mctx.modelCrash==3) {
			sres[0].setPitchAndGain(1,0);
		}
		
		sres[0].playSource();
		
		if(mctx.modelCrash==2) {
			mctx.modelCrash=3;
			sres[1].setPitchAndGain(1,1);
			sres[1].playSource();
		}

	}
	
	
	void soundCalcCar() {
		
	}

	
}
