/*
 * Builds a simulated radio-controlled model from a parameter file and mesh files, wires its
 * control chain and physics parts together, and runs it every frame. createModelFromFiles or
 * createModelFromInstance loads the parameters and meshes, and organizeModel then adds the
 * Rigidbody, colliders, gear, lift surfaces, break-part data and control components, links them in
 * organizeParts and clears notReady. FixedUpdate steps the control components and applies the mass
 * properties once. Update moves the shadow and turns the collision flags set by OnCollisionEnter
 * into crash states and detached parts. Shared state lives in ctx (ground level, crash flag, wind)
 * and in the mParams name tables.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ModelControl : MonoBehaviour {

	public Rigidbody body;
	
	public float modelType = 0;
	public float modelSubType = 0;
	public float planeType = 0;
	
	public GameObject model;
	
	/// <summary>
	/// Set by organizeModel from the root's "body" and "fmodel" children; breakPart searches
	/// fmodelObj for a part's "_mov" surface.
	/// </summary>
	private GameObject bodyObj;
	private GameObject fmodelObj;
	
	public Context ctx;
	public ParamsRecord pr;

	/// <summary>
	/// One array per control component type, left null when the parameters list no component of
	/// that type, so every loop checks for null first.
	/// </summary>
	private SimTransmiter[] transmiters;
	private SimReceiver[] receivers;
	private SimServo[] servos;
	private SimGyro[] gyros;
	private SimMixer[] mixers;
	private SimSwitch[] switches;
	private SimMotor[] motors;

	/// <summary>
	/// Filled by createLiftsurfaces from the "fmodel" subtree; empty arrays rather than null once
	/// it has run.
	/// </summary>
	private PhysicsProp[] props;
	private PhysicsWing[] wings;
	private PhysicsTailRotor[] tailrots;
	private PhysicsMainRotor[] mainrots;
	private PhysicsSphere[] spheres;

	/// <summary>
	/// One record per "breakPartN" parameter, or null when there are none, in which case Update and
	/// OnCollisionEnter do no crash handling at all.
	/// </summary>
	private PartData[] pd;

	public GameObject shadow;
	public float s_shift = 0.0f;
	/// <summary>
	/// s_scale1 is the base shadow size fixed in Start; s_scale2 is recomputed each frame from the
	/// model's height.
	/// </summary>
	private float s_scale1 = 0;
	private float s_scale2 = 0;
	
	/// <summary>
	/// Collider meshes keyed by name, taken from the "Colliders" subtree; getMeshForName removes
	/// each entry it returns, so a mesh is handed out once.
	/// </summary>
	private Hashtable colMeshes;
	
	/// <summary>
	/// Bounds are computed on the first getModelBoundsMin/Max call only; later calls return the
	/// cached min and max even if the model has moved.
	/// </summary>
	private float boundsFlag = 0; // no ModelBounds set yet

	private List<PhysicsProp> propList;
	private List<PhysicsWing> wingList;
	private List<PhysicsTailRotor> tailRotList;
	private List<PhysicsMainRotor> mainRotList;
	private List<PhysicsSphere> dragSphereList;
	
	public float liftCoef = 1.0f;
	public float dragCoef = 1.0f;
	public float inducedDragCoef = 1.0f;
	
	public Vector3 localAngularVelocity = new Vector3();
	
	public Hashtable gsHT = new Hashtable();
	
	private float verNumber = 0;

	public AudioSource audioSource;
	
	private float maxPartsCrashSpeed = 0;

	public float rpm = 0;
	public float curThrot = 0;
	
	/// <summary>
	/// modelCrash and breakAll go from 0 to 1 when raised and to 2 once Update has acted on them;
	/// propCrash, mainRotorCrash and tailRotorCrash are only set to 1 here.
	/// </summary>
	public float modelCrash =0;
	public float propCrash = 0;
	public float mainRotorCrash = 0;
	public float tailRotorCrash = 0;
	public float breakAll = 0;
	
	public float relativePropPitchDegree = 0;
	
	/// <summary>
	/// s_height is the height at which the shadow reaches its smallest size; s_scale multiplies the
	/// base size computed in Start.
	/// </summary>
	public float s_height = 10;
	public float s_scale = 1.0f;

	private string appDataPath_ = string.Empty;
	public string appDataPath {
		get { return appDataPath_; }
		set { appDataPath_ = value; }
	}
	
	private string modelDirName_ = string.Empty;
	public string modelDirName {
		get { return modelDirName_; }
		set { modelDirName_ = value; }
	}
	
	public ModelParams mParams = new ModelParams();

	
	private Vector3 min = new Vector3();
	private Vector3 max = new Vector3();


	/// <summary>
	/// Keeps breakMainBlades to a single run after a main rotor crash.
	/// </summary>
	private float mainBladesBroken = 0;
	private int i11 = 0;


	void Awake()
	{
		// notReady blocks Update, FixedUpdate and OnCollisionEnter until organizeModel has
		// finished building the model.
		notReady = true;
	}
	
	// Use this for initialization
	void Start ()
	{
		ctx = Context.getContext();
		
		modelCrash = 0;
		propCrash = 0;
		mainRotorCrash = 0;
		tailRotorCrash = 0;
		breakAll = 0;
		
		shadow = (GameObject)Instantiate(Resources.Load("Shadow1"));
		shadow.name = this.gameObject.name + "Shadow";

		// Example: bounds from x -1 to 1 and z -0.5 to 0.5 give sizes 2 and 1, a mean of 1.5, and
		// s_scale1 = 0.15 when s_scale is 1. This call also fixes the cached bounds for good.
		var sizeX = getModelBoundsMax().x - getModelBoundsMin().x;
		var sizeZ = getModelBoundsMax().z - getModelBoundsMin().z;
		var meanSize = (sizeX + sizeZ) / 2.0f;
		s_scale1 = meanSize * 0.1f * s_scale;
				
		AudioListener.volume = 1.0f;		
	}
	
	/// <summary>
	/// dirPath and modelDirName are joined with no separator, so dirPath must end with one. Returns
	/// null when loadParams reports a negative code or loadModel fails to load body or fmodel.
	/// ReadAllLines throws if params.txt is missing.
	/// </summary>
	public static ModelControl createModelFromFiles( string dirPath, string modelDirName )
	{
		Debug.Log("==========ModelControl: createModel: - create model from files");
		
		float rc = 0;
		
		GameObject tmpModel = new GameObject();
		tmpModel.name = "Model";
		ModelControl tmpMC = tmpModel.AddComponent<ModelControl>();
		
		tmpMC.setPaths(dirPath, modelDirName);
		
		string[] lines = System.IO.File.ReadAllLines(dirPath + modelDirName + "/params.txt");
		
		rc = tmpMC.mParams.loadParams(lines);
		if(rc < 0)
			return null;
		
		tmpMC.pr = tmpMC.mParams.getComponentPR("params", "params");
		
		tmpMC.modelType = tmpMC.pr.getParamNum(0, "modelType");
		tmpMC.modelSubType = tmpMC.pr.getParamNum(0, "modelSubType");
		
		// loadModel returns -1 when body.ac or fmodel.ac cannot be loaded; a missing colbody.ac
		// still returns 0.
		rc = tmpMC.loadModel();
		Debug.Log("1rc="+rc);
		if(rc!=0)
			return null;
		
		tmpMC.model = tmpModel;
		return tmpMC;
	}
	
	/// <summary>
	/// Reuses a GameObject that already carries a ModelControl and its mesh hierarchy. Unlike
	/// createModelFromFiles, loadParams must return exactly 0 and verNumber must be 6. The "_rot"
	/// tables are rebuilt from the existing children rather than from loaded files.
	/// </summary>
	public static ModelControl createModelFromInstance( GameObject go, string[] paramLines )
	{
		go.name = "Model";
		
		float rc = 0;
		
		ModelControl tmpMC =  go.GetComponent<ModelControl>();
		
		rc = tmpMC.mParams.loadParams(paramLines);
		if(rc != 0)
			return null;
		
		tmpMC.pr = tmpMC.mParams.getComponentPR("params", "params");

		tmpMC.model = go;
		
		float ver = tmpMC.mParams.getParamNum("params", "params", "verNumber");
		if (ver != 6)
			return null;
			
		tmpMC.rebuildRotHT();
				
		return tmpMC;
	}
	
	public static void organizeModel( ModelControl mc )
	{
		Debug.Log( "================== organizeModel started =============" );

		mc.mParams.loadGONodes();
		
		// The order below matters: colMeshes must be collected before createColliders destroys the
		// "Colliders" child, and the lift-surface and component arrays must all exist before
		// organizeParts links them.
		mc.model.AddComponent<Rigidbody>();
		mc.body = mc.model.GetComponent<Rigidbody>();
	
		mc.body.collisionDetectionMode = CollisionDetectionMode.Continuous;

		Debug.Log("(inertia tensor) model dimensions="+mc.body.inertiaTensor);
		
		mc.colMeshes = mc.collectColliderMeshes();
		
		// Needs pr for the breakPartN keys; the records get their GameObjects later, in
		// initBreakParts.
		mc.createBreakParts();
		
		mc.createColliders();
		mc.createOldGear();
		mc.createLiftsurfaces();
		
		// Each coefficient is the parameter value, with the current value passed as the first
		// argument, times 2; for example, scaleLiftCoef 0.75 gives liftCoef 1.5.
		mc.liftCoef = mc.pr.getParamNum( mc.liftCoef, "scaleLiftCoef" ) * 2;
		mc.dragCoef = mc.pr.getParamNum( mc.dragCoef, "scaleDragCoef" ) * 2;
		
		mc.modelType = mc.pr.getParamNum( 0, "modelType" );
		mc.modelSubType = mc.pr.getParamNum( 0, "modelSubType" );
		mc.planeType = mc.pr.getParamNum( 0, "planeType" );

		mc.inducedDragCoef = mc.pr.getParamNum( mc.inducedDragCoef, "scaleInducedDragCoef" ) * 2;
		
		// Mass and centre of gravity are applied again, along with the inertia tensor, on the
		// first FixedUpdate.
		mc.body.mass = mc.pr.getParamNum( mc.body.mass, "modelMass" );

		mc.body.inertiaTensorRotation = Quaternion.identity;
		mc.body.centerOfMass = new Vector3( 0,0,0 );
		mc.body.centerOfMass = mc.pr.getParamVect( mc.body.centerOfMass, "centerOfGravity", 0);
		
		mc.createTransmiters();
		mc.createReceivers();
		mc.createServos();
		mc.createGyros();
		mc.createMixers();
		mc.createSwitches();
		mc.createMotors();
		
		// Runs after every component and physics part exists, because each part looks up its
		// sources by searching these arrays.
		mc.organizeParts();

		mc.initRenderParts();
		
		Transform tr = null;
		
		// Uses transform.root, so the model's own GameObject must be the root of its hierarchy for
		// these lookups to find its children.
		tr = mc.transform.root.Find("fmodel");
		if (tr != null)
			mc.fmodelObj = tr.gameObject;
		
		tr = mc.transform.root.Find("body");
		if (tr != null)
			mc.bodyObj = tr.gameObject;
			
		// tr now holds the "body" transform or null, so break parts are matched only inside the
		// body subtree.
		mc.initBreakParts(tr);
		
		mc.gsHT = new Hashtable();

		Debug.Log( "================== organizeModelcompleted=============" );
		
		// Cleared last, so the per-frame methods never run on a half-built model.
		mc.notReady = false;
	}
	
	/// <summary>
	/// Reads keys "renderPart", then "renderPart1" up to "renderPart19", stopping at the first
	/// missing key. Field 1 is a part name, field 2 a flag and field 3 an alpha value. Only flag 2
	/// applies the alpha to the _Color of the named body part; for example, flag 2 with alpha 0.4
	/// makes that part 40% opaque.
	/// </summary>
	private void initRenderParts()
	{
		string key = "renderPart";
		
		Transform body = findTransform( "body", model.transform );
		Transform partTr = null;
		if(body == null)
			return;
		
		for(int i=0; i<20; i++)
		{
			key = "renderPart";
			if(i > 0)
				key = key + i;

			string partName = pr.getParamVal(key, 1);

			if(partName == null)
				break;
				
			float rendFlag = pr.getParamNum(key, 2);
			float rendAlpha = pr.getParamNum(key, 3);
			
			if(rendFlag == 2)
			{	
				partTr = findTransform(partName, body);
				if(partTr != null)
				{
					GameObject go = partTr.gameObject;
					
					if(go == null)
						return;
						
					// Reading renderer.material gives the object its own material instance, so the
					// alpha change affects only this part.
					if(go.renderer != null && go.renderer.material != null)
					{
						Color c = go.renderer.material.GetColor("_Color");
						c.a = rendAlpha;
						
						go.renderer.material.SetColor("_Color", c);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// loadMethod 1 sets sound mode 0 and loadMethod 2 sets mode 2; any other value leaves the
	/// sound parameters unchanged but still calls loadSound.
	/// </summary>
	public static void organizeSound( int loadMethod, ModelControl mc, string dirPath, string modelDirName )
	{
		if(loadMethod == 1)
		{
			mc.sound.setParams(0, mc, dirPath, modelDirName, mc.model, mc.modelType, mc.modelSubType );
		}
		if(loadMethod == 2)
		{
			mc.sound.setParams(2, mc, dirPath, modelDirName, mc.model, mc.modelType, mc.modelSubType );
		}
		
		mc.sound.loadSound();
	}
	
	/// <summary>
	/// Rebuilds the three name tables of "_rot" objects (body, Colliders, fmodel) from whatever
	/// hierarchy the GameObject already has.
	/// </summary>
	private void rebuildRotHT()
	{
		mParams.bHT = new Hashtable();
		mParams.cHT = new Hashtable();
		mParams.fHT = new Hashtable();
		
		Transform t = null;
		
		t = this.gameObject.transform.FindChild("body");
		if(t != null)
			collectRotHT(mParams.bHT, t);
			
		t = this.gameObject.transform.FindChild("Colliders");
		if(t != null)
			collectRotHT(mParams.cHT, t);

		t = this.gameObject.transform.FindChild("fmodel");
		if(t != null)
			collectRotHT(mParams.fHT, t);
	}
		
	/// <summary>
	/// A name qualifies only when "_rot" appears after its first character. A duplicate name throws
	/// in Add and is ignored, so the first object found keeps the key. The recursion continues into
	/// every child either way.
	/// </summary>
	private void collectRotHT( Hashtable ht, Transform tr )
	{
		if(tr == null)
			return;
			
		for(int i=0; i<tr.childCount; i++)
		{
			Transform t = tr.GetChild(i);
			GameObject g = t.gameObject;
			if(g.name.IndexOf("_rot") > 0)
			{
				try {
					ht.Add(g.name, g);
				} catch(Exception) {
				}
			}
			collectRotHT(ht, g.transform);
		}		
	}
	
	/// <summary>
	/// Recursively sets the _Cube texture on every material in the subtree whose _Shininess is
	/// non-zero; other materials keep their reflection texture.
	/// </summary>
	public void setSkyBox( Cubemap cm, GameObject go )
	{
		if(go == null)
			return;
			
		if(go.renderer != null && go.renderer.material != null)
		{
			if(go.renderer.material.GetFloat("_Shininess") != 0)
			{
				go.renderer.material.SetTexture("_Cube", cm);
			}
		}
		
		for(int i=0; i<go.transform.childCount; i++)
		{
			setSkyBox(cm, go.transform.GetChild(i).gameObject);
		}
	}
	
	/// <summary>
	/// Adds mesh colliders to the body subtree, then destroys the "Colliders" object, whose meshes
	/// now live only in colMeshes. Unity defers the Destroy to the end of the frame.
	/// </summary>
	private void createColliders()
	{
		GameObject go = this.gameObject;
		
		Transform tr = go.transform.Find("body");
		createColliders( tr );
		
		tr = go.transform.Find("Colliders");

		if(tr != null)
			GameObject.Destroy(tr.gameObject);	// delete temporary collider object
	}
	
	private void createColliders( Transform tr )
	{
		if(tr == null)
			return;
			
		for(int i=0; i<tr.childCount; i++)
		{
			Transform t = tr.GetChild(i);
			GameObject g = t.gameObject;
			
			// Objects named with "_mov" or "_rot" get no collider themselves, but their children
			// are still visited by the recursion at the end of the loop.
			if(g.name.IndexOf("_mov") < 0 && g.name.IndexOf("_rot") < 0)
			{
				// skip landing gear
				if(g.name == "maingear1" || 
				   g.name == "maingear2" || 
				   g.name == "tailgear" || 
				   g.name == "nosegear")
				{
					continue;
				}

				// For a child of an "X_rot" object the key is "X-childname", which matches how
				// collectColliderMeshes named it.
				Mesh m = getMeshForName( colMeshes, makeMeshName(g) );
				if(m != null)
				{
					MeshCollider mc = g.AddComponent<MeshCollider>();
					mc.sharedMesh = m;
					
					bool flat = false;
					
					// A mesh counts as flat when it has at most 4 vertices, or fewer than 26
					// vertices whose normals all lie within 1 degree of the first normal; larger
					// meshes are never treated as flat.
					if(m.vertexCount <= 4)
					{
						flat = true;
					}
					else if(m.vertexCount < 26)	// plan pattern collider 5 x 5 = 25 vertices
					{
						flat = true;
						Vector3[] nn = m.normals;
						for(int j=0; j<nn.Length; j++)
						{
							if(Vector3.Angle(nn[0], nn[j]) > 1.0f)
							{
								flat = false;
								break;
							}
						}
					}
					
					// A flat mesh gets a second collider with a mirrored copy of the mesh: negated
					// normals, and winding reversed by swapping the first and third index of each
					// triangle, so (0,1,2) becomes (2,1,0). Both faces then collide.
					if(flat)
					{
						// Instantiate copies the mesh, so the first collider's mesh is left
						// unchanged.
						Mesh newMesh = (Mesh)Instantiate(m);
						
						Vector3[] ns = newMesh.normals;
						for(int j=0; j<ns.Length; j++)
						{
							ns[j] = -ns[j];
						}
						newMesh.normals = ns;

						int[] ts = newMesh.triangles;
						for(int j=0; j<ts.Length; j+=3)
						{
							int tmp = ts[j];
							ts[j] = ts[j+2];
							ts[j+2] = tmp;
						}
						newMesh.triangles = ts;
						
						MeshCollider mc2 = g.AddComponent<MeshCollider>();
						mc2.sharedMesh = newMesh;
					}
				}
				else	// not found by full name? - try unique name
				{
					// Fallback for propeller disks: "Propeller1-propdisk" becomes the key
					// "Propeller1.propdisk". A name that starts with "-propdisk" is not matched,
					// because IndexOf must be greater than 0.
					string uniqueName = makeMeshName(g);

					if(uniqueName.IndexOf("-propdisk") > 0)
					{
						uniqueName = uniqueName.Substring(0,uniqueName.IndexOf("-propdisk")) + ".propdisk";
						m = getMeshForName( colMeshes, uniqueName );
						if(m != null)
						{	
							g.AddComponent<MeshCollider>();
							MeshCollider mc = g.GetComponent<MeshCollider>();
							// Treats the stored vertex positions as world points, maps them into
							// g's local space and writes them back into the mesh taken from the
							// table.
							Vector3[] vv = m.vertices;
							for(int k=0; k<vv.Length; k++)
								vv[k] = g.transform.InverseTransformPoint(vv[k]);
								
							m.vertices = vv;
							mc.sharedMesh = m;
						}
					}
				}				
			}
			createColliders( t );
		}
	}
	
	/// <summary>
	/// Returns null when there is no "Colliders" child; every later getMeshForName call then
	/// returns null, and no mesh colliders are added.
	/// </summary>
	private Hashtable collectColliderMeshes()
	{
		GameObject go = this.gameObject;
		
		Hashtable ht = new Hashtable();
		
		Transform cs = go.transform.Find("Colliders");
		
		if(cs == null)
		{
			Debug.Log("---- collectColliderMeshes tr is Null - no Collider object found -------------");
		}
		
		return collectColliderMeshes( ht, cs );
	}
	
	private Hashtable collectColliderMeshes( Hashtable ht, Transform tr )
	{
		if(tr == null)
			return null;
		
		for(int i=0; i<tr.childCount; i++)
		{
			Transform t = tr.GetChild(i);
			GameObject g = t.gameObject;
			
			if(g.name.IndexOf("_mov") < 0 && g.name.IndexOf("_rot") < 0)
			{
				MeshFilter mf = g.GetComponent<MeshFilter>();
				if(mf != null)
				{
					// A name clash gets "$1" appended until the key is free, for example "wing",
					// "wing$1", "wing$1$1"; getMeshForName walks the same sequence.
					string uniqueName = makeMeshUniqueName( ht, makeMeshName(g));
					try {
						ht.Add(uniqueName, mf.sharedMesh);
					} catch(System.SystemException) {
					}
				}
			}
			ht = collectColliderMeshes( ht, t );
		}
		return ht;
	}

	/// <summary>
	/// Returns the zero vector while model is unset, without marking the bounds as computed. The
	/// first call computes min and max together.
	/// </summary>
	public Vector3 getModelBoundsMin()
	{
		if(model == null)
			return new Vector3();
			
		if(boundsFlag == 0)
		{
			boundsFlag = 1;
			getModelBounds(model);
		}
			
		return min;
	}

	public Vector3 getModelBoundsMax()
	{
		if(model == null)
			return new Vector3();
			
		if(boundsFlag == 0)
		{
			boundsFlag = 1;
			getModelBounds(model);
		}
		return max;
	}

	/// <summary>
	/// Merges the world-space renderer and collider bounds of every object in the subtree component
	/// by component. The accumulators are reset only when go has no parent.
	/// </summary>
	private void getModelBounds( GameObject go )
	{
		if(go.transform.parent == null)
		{
			min = new Vector3();
			max = new Vector3();
		}

		if(go.renderer != null)
		{
			Vector3 m = go.renderer.bounds.min;
			if(m.x < min.x)
				min.x = m.x;
			if(m.y < min.y)
				min.y = m.y;
			if(m.z < min.z)
				min.z = m.z;
				
			m = go.renderer.bounds.max;
			if(m.x > max.x)
				max.x = m.x;
			if(m.y > max.y)
				max.y = m.y;
			if(m.z > max.z)
				max.z = m.z;
		}
		
		if(go.collider != null)
		{
			Vector3 m = go.collider.bounds.min;
			if(m.x < min.x)
				min.x = m.x;
			if(m.y < min.y)
				min.y = m.y;
			if(m.z < min.z)
				min.z = m.z;
				
			m = go.collider.bounds.max;
			if(m.x > max.x)
				max.x = m.x;
			if(m.y > max.y)
				max.y = m.y;
			if(m.z > max.z)
				max.z = m.z;
		}
		
		Transform tr = go.transform;

		for(int i=0; i<tr.childCount; i++)
		{
			Transform t = tr.GetChild(i);
			getModelBounds(t.gameObject);
		}		
	}

	/// <summary>
	/// Tries name, name$1, name$1$1 and so on, up to 10 keys. A found mesh is removed from the
	/// table, so the body objects that share a name each receive the next collider mesh in
	/// sequence.
	/// </summary>
	private Mesh getMeshForName( Hashtable ht, string name )
	{
		Mesh m = null;

		for(int i=0; i<10; i++)
		{
			if(ht == null)
			{
				Debug.Log("----------- getMeshForName ht is NULL-----------------------------");
				return null;
			}	
				
			m = (Mesh)ht[ name ];
			if(m != null)
			{
				ht.Remove(name);
				return m;
			}
			name = name + "$1"; // try alternative name again
		}
		
		return null;
	}
	
	private string makeMeshUniqueName( Hashtable ht, string name )
	{
		string res = name;
		
		while( ht[ res ] != null)
		{
			res = res + "$1";
		}
		
		return res;
	}

	/// <summary>
	/// Example: a child "blade" under "Prop_rot" becomes "Prop-blade". Other objects keep their own
	/// name. go must have a parent, or the first line throws.
	/// </summary>
	private string makeMeshName( GameObject go )
	{
		string s = string.Empty;

		int i = go.transform.parent.name.IndexOf("_rot");
		if(i <= 0)
			return go.name;
			
		s = go.transform.parent.name.Substring(0, i);
		
		s = s + "-" + go.name;
		
		return s;
	}

	/// <summary>
	/// Builds one SimTransmiter per name listed under "transmiter", gives each its parameter record
	/// and a back reference, and starts it at once. The array stays null when no names are
	/// returned. The other create methods below follow the same pattern for their own type key.
	/// </summary>
	public void createTransmiters()
	{
		string[] names = mParams.getComponentNames("transmiter");
		
		if(names!=null)
		{
			transmiters = new SimTransmiter[ names.Length ];
			
			if(transmiters != null)
			{
				for(int i=0; i<transmiters.Length; i++)
				{
					transmiters[i] = new SimTransmiter("transmiter", names[i] );
					transmiters[i].pr = mParams.getComponentPR(transmiters[i].type, transmiters[i].name);
					transmiters[i].mctx = this;					
					transmiters[i].Start();
				}
			}
		}
	}
	
	public void createReceivers()
	{
		string[] names = mParams.getComponentNames("receiver");
		
		if(names!=null)
		{
			receivers = new SimReceiver[ names.Length ];
			
			if(receivers != null)
			{
				for(int i=0; i<receivers.Length; i++)
				{
					receivers[i] = new SimReceiver("receiver", names[i] );
					receivers[i].pr = mParams.getComponentPR(receivers[i].type, receivers[i].name);
					receivers[i].mctx = this;
					receivers[i].Start();
				}
			}
		}
	}
	
	/// <summary>
	/// May return null when the parameters define no receivers.
	/// </summary>
	public SimReceiver[] getReceivers()
	{
		return receivers;
	}
	
	public void createServos()
	{
		string[] names = mParams.getComponentNames("servo");
		
		if(names!=null)
		{
			servos = new SimServo[ names.Length ];
			
			if(servos != null)
			{
				for(int i=0; i<servos.Length; i++)
				{
					servos[i] = new SimServo("servo", names[i] );
					servos[i].pr = mParams.getComponentPR(servos[i].type, servos[i].name);
					servos[i].mctx = this;					
					servos[i].Start();
				}
			}
		}
	}

	public void createGyros()
	{
		string[] names = mParams.getComponentNames("gyro");
		
		if(names!=null)
		{
			gyros = new SimGyro[ names.Length ];
			
			if(gyros != null)
			{
				for(int i=0; i<gyros.Length; i++)
				{
					gyros[i] = new SimGyro("gyro", names[i] );
					gyros[i].pr = mParams.getComponentPR(gyros[i].type, gyros[i].name);
					gyros[i].mctx = this;
					gyros[i].Start();
				}
			}
		}
	}
	
	public void createMixers()
	{
		string[] names = mParams.getComponentNames("mixer");
		
		if(names!=null)
		{
			mixers = new SimMixer[ names.Length ];
			
			if(mixers != null)
			{
				for(int i=0; i<mixers.Length; i++)
				{
					mixers[i] = new SimMixer("mixer", names[i] );
					mixers[i].pr = mParams.getComponentPR(mixers[i].type, mixers[i].name);
					mixers[i].mctx = this;
					mixers[i].Start();
				}
			}
		}
	}

	public void createMotors()
	{
		string[] names = mParams.getComponentNames("motor");
		
		if(names!=null)
		{
			motors = new SimMotor[ names.Length ];
			
			if(motors != null)
			{
				for(int i=0; i<motors.Length; i++)
				{
					motors[i] = new SimMotor("motor", names[i] );
					motors[i].pr = mParams.getComponentPR(motors[i].type, motors[i].name);
					motors[i].mctx = this;
					motors[i].Start();
				}
			}
		}
	}

	public void createSwitches()
	{
		string[] names = mParams.getComponentNames("switch");
		
		if(names!=null)
		{
			switches = new SimSwitch[ names.Length ];
			
			if(switches != null)
			{
				for(int i=0; i<switches.Length; i++)
				{
					switches[i] = new SimSwitch("switch", names[i] );
					switches[i].pr = mParams.getComponentPR(switches[i].type, switches[i].name);
					switches[i].mctx = this;					
					switches[i].Start();
				}
			}
		}
	}

	/// <summary>
	/// Links each part to its sources by searching the given arrays. Receivers take their input
	/// from transmitters, and servos also look for the wings they drive. The rotating parts run
	/// Init before they search for their gearbox motor. Wings search the props for prop wash, so
	/// props must already be built.
	/// </summary>
	public void organizeParts()
	{
		if(receivers != null)
		{
			for(int i=0; i<receivers.Length; i++)
			{
				receivers[i].findControllingPart(transmiters);
			}
		}

		if(servos!=null)
		{
			for(int i=0; i<servos.Length; i++)
			{
				servos[i].findControllingPart(receivers);
				servos[i].findControllingPart(mixers);
				servos[i].findControllingPart(gyros);
				servos[i].findControllingPart(switches);
				servos[i].findControlledPart(wings);
			}
		}

		if(gyros!=null)
		{
			for(int i=0; i<gyros.Length; i++)
			{
				Debug.Log("===== call gyros #=" + i);
				
				gyros[i].findControllingPart(receivers);
				gyros[i].findControllingPart(mixers);
				gyros[i].findControllingPart(switches);
				gyros[i].findControllingPart(servos);
			}
		}

		if(mixers!=null)
		{
			for(int i=0; i<mixers.Length; i++)
			{
				mixers[i].findControllingPart(receivers);
				mixers[i].findControllingPart(servos);			
				mixers[i].findControllingPart(switches);
				mixers[i].findControllingPart(mixers);
			}
		}

		if(switches!=null)
		{
			for(int i=0; i<switches.Length; i++)
			{
				switches[i].findControllingPart(receivers);
				switches[i].findControllingPart(servos);
			}
		}
		
		if(motors!=null)
		{
			for(int i=0; i<motors.Length; i++)
			{
				motors[i].findControllingPart(receivers);
				motors[i].findControllingPart(mixers);
				motors[i].findControllingPart(switches);
				motors[i].findControllingPart(servos);
				motors[i].findControllingPart(gyros);
			}
		}
		
		if(props!=null)
		{
			for(int i=0; i<props.Length; i++)
			{
				props[i].Init();
				props[i].findGearBoxPart( motors );
				props[i].findControllingPart(receivers);
				props[i].findControllingPart(servos);
				props[i].findControllingPart(mixers);
				props[i].findControllingPart(switches);
			}
		}
		
		if(tailrots!=null)
		{
			for(int i=0; i<tailrots.Length; i++)
			{
				tailrots[i].Init();
				tailrots[i].findGearBoxPart( motors );
				tailrots[i].findControllingPart(receivers);
				tailrots[i].findControllingPart(servos);
				tailrots[i].findControllingPart(mixers);
				tailrots[i].findControllingPart(gyros);
				tailrots[i].findControllingPart(switches);
			}
		}

		if(mainrots!=null)
		{
			for(int i=0; i<mainrots.Length; i++)
			{
				mainrots[i].Init();
				mainrots[i].findGearBoxPart( motors );
				mainrots[i].findControllingPart(receivers);
				mainrots[i].findControllingPart(servos);
				mainrots[i].findControllingPart(mixers);
				mainrots[i].findControllingPart(switches);
			}
		}		
		
		if(wings!=null)
		{
			for(int i=0; i<wings.Length; i++)
			{
				wings[i].Init();
				wings[i].findPropWashProps(props);
			}
		}
		
		if(spheres!=null)
		{
			for(int i=0; i<spheres.Length; i++)
			{
				spheres[i].Init();
			}
		}
	}
	
	public void setPaths( string p1, string p2)
	{
		appDataPath = p1;
		modelDirName = p2;
		
		mParams.setPaths(p1, p2);
	}
	
	/// <summary>
	/// Repeats passes over the body subtree until a pass converts no gear. Each pass converts at
	/// most one gear and stops, because reparenting changes the hierarchy being walked. A converted
	/// gear's parent is then "name_mov", so the first branch skips it and the loop ends.
	/// </summary>
	private void createOldGear()
	{
		GameObject go = this.gameObject;
		
		Transform tr = go.transform.Find("body");
		
		while(gearLeft)
		createOldGear(tr);
	}
	private bool gearLeft = true;

	private void createOldGear(Transform tr)
	{
		gearLeft = false;
		
		if(tr == null)
			return;
			
		for(int i=0; i<tr.childCount; i++)
		{
			Transform t = tr.GetChild(i);
			GameObject g = t.gameObject;
			
			
			// skip only movable gear and rotating parts
			if(g.transform.parent.name == g.name+"_mov")
			{
				// empty is correct
			}
			else if(g.transform.parent.name.IndexOf("_rot") > 0)
			{
				// rotating parts get no gear of their own
			}
			else if(g.name == "maingear1" ||
					g.name == "maingear2" ||
					g.name == "tailgear" ||
					g.name == "nosegear")
			{
				MeshFilter mf = g.GetComponent<MeshFilter>();
				if(mf != null)
				{
					Vector3 gearCenter = new Vector3();

					int n = mf.mesh.vertexCount;
					Vector3[] vv = mf.mesh.vertices;
					
					// The pivot is the midpoint of vertices 0 and 1, averaged with vertex 2, which
					// is (v0+v1)/4 + v2/2. For v0 (0,0,0), v1 (2,0,0) and v2 (0,2,0) that gives
					// (0.5,1,0). The mesh needs at least three vertices.
					gearCenter = 0.5f * (vv[0] + vv[1]);
					gearCenter = 0.5f * (gearCenter + vv[2]);

					for(int j=0; j<n; j++)
					{
						// Shifting every vertex by the pivot centres the mesh on it. mf.mesh
						// returns this object's own mesh copy, so other users of the shared mesh
						// are unaffected.
						vv[j] = vv[j] - gearCenter;
					}
					mf.mesh.vertices = vv;

					GameObject movGo = new GameObject();
					movGo.name = g.name + "_mov";
					// The new "_mov" parent sits at the model position plus the pivot and takes
					// the gear's rotation and old parent. The gear becomes its child.
					movGo.transform.position = this.transform.position + gearCenter;
					movGo.transform.rotation = g.transform.rotation;
					movGo.transform.parent = g.transform.parent;
					
					g.transform.position = gearCenter;
					g.transform.parent = movGo.transform;
			
					// BasicGear reads the model-wide "params" record.
					BasicGear bg = g.AddComponent<BasicGear>();
					bg.pr = mParams.getComponentPR("params", "params");
					bg.mctx = this;
					
					gearLeft = true;
					return;
				}
			}
			createOldGear( t );
			if(gearLeft)
				return;	// a gear was found below: the next pass goes on from the top
		}
	}
	
	/// <summary>
	/// Starts with fresh lists on every call, then turns them into the arrays that organizeParts
	/// reads.
	/// </summary>
	private void createLiftsurfaces()
	{
		GameObject go = this.gameObject;
		
		Transform tr = go.transform.Find("fmodel");

		propList = new List<PhysicsProp>();
		wingList = new List<PhysicsWing>();
		tailRotList = new List<PhysicsTailRotor>();
		mainRotList = new List<PhysicsMainRotor>();
		dragSphereList = new List<PhysicsSphere>();
		
		createLiftsurfaces( tr );
		
		props = propList.ToArray();
		tailrots = tailRotList.ToArray();
		mainrots = mainRotList.ToArray();
		wings = wingList.ToArray();
		spheres = dragSphereList.ToArray();
		
		tailrots = tailRotList.ToArray();
		mainrots = mainRotList.ToArray();
		spheres = dragSphereList.ToArray();
	}
	
	/// <summary>
	/// For each "X_rot" object with children, its first child gets a physics component chosen by
	/// X's prefix: Propeller, TailRotor, MainRotor or Sphere, and a lift surface otherwise. For
	/// example, "Propeller1_rot" reads section "propeller" with name "Propeller1". An object is
	/// skipped when its record or the record's table is missing.
	/// </summary>
	private void createLiftsurfaces( Transform tr )
	{
		if(tr == null)
			return;
			
		for(int i=0; i<tr.childCount; i++)
		{
			Transform t = tr.GetChild(i);
			GameObject g = t.gameObject;
			
			if(g.name.IndexOf("_rot") > 0)
			{
				string liftsurName = g.name.Substring(0, g.name.IndexOf("_rot"));
				
				if(g.transform.childCount == 0)
					continue;
					
				g = g.transform.GetChild(0).gameObject;
				
				if(g == null)
					continue;
				
				float type = 1; // wing

				if(liftsurName.IndexOf("Propeller") == 0)
					type = 0;
					
				if(liftsurName.IndexOf("TailRotor") == 0)
					type = 2;
					
				if(liftsurName.IndexOf("MainRotor") == 0)
					type = 3;
				
				if(liftsurName.IndexOf("Sphere") == 0)
					type = 4;
					
				Hashtable partHT = null;
				ParamsRecord partPR = null;
				
				if(type == 0)
				{
					partPR = mParams.getComponentPR("propeller", liftsurName);
				}
					
				if(type == 1)
				{
					partPR = mParams.getComponentPR("liftsurface", liftsurName);
				}
					
				if(type == 2)
				{
					partPR = mParams.getComponentPR("tailrotor", liftsurName);
				}
					
				if(type == 3)
				{
					partPR = mParams.getComponentPR("mainrotor", liftsurName);
				}
				
				if(type == 4)
				{
					partPR = mParams.getComponentPR("dragsphere", liftsurName);
				}
				
				if(partPR == null)
					continue;
				
				partHT = partPR.ht;
				
				if(partHT == null)
					continue;
				
				
				
				if(type == 0)
				{	
					g.AddComponent<PhysicsProp>();
					PhysicsProp prp = g.GetComponent<PhysicsProp>();
					prp.name = liftsurName;
					prp.type = "propeller";
					partPR.pType = type;
					partPR.pPart = prp;
					prp.pr = partPR;
					prp.mctx = this;
					
					propList.Add(prp);
				}
				
				if(type == 1)
				{
					g.AddComponent<PhysicsWing>();
					PhysicsWing prp = g.GetComponent<PhysicsWing>();
					prp.name = liftsurName;
					prp.type = "liftsurface";
					partPR.pType = type;
					partPR.pPart = prp;
					prp.pr = partPR;
					prp.mctx = this;
					wingList.Add(prp);
				}
					
				if(type == 2)
				{
					g.AddComponent<PhysicsTailRotor>();
					PhysicsTailRotor prp = g.GetComponent<PhysicsTailRotor>();
					prp.name = liftsurName;
					prp.type = "tailrotor";
					partPR.pType = type;
					partPR.pPart = prp;
					prp.pr = partPR;
					prp.mctx = this;
					tailRotList.Add(prp);
				}
					
				if(type == 3)
				{
					g.AddComponent<PhysicsMainRotor>();
					PhysicsMainRotor prp = g.GetComponent<PhysicsMainRotor>();
					prp.name = liftsurName;
					prp.type = "mainrotor";
					partPR.pType = type;
					partPR.pPart = prp;
					prp.pr = partPR;
					prp.mctx = this;
					mainRotList.Add(prp);
				}
					
				if(type == 4)
				{
					g.AddComponent<PhysicsSphere>();
					PhysicsSphere prp = g.GetComponent<PhysicsSphere>();
					prp.name = liftsurName;
					prp.type = "dragsphere";
					partPR.pType = type;
					partPR.pPart = prp;
					prp.pr = partPR;
					prp.mctx = this;
					dragSphereList.Add(prp);
				}
			}
			
			// The flight-model mesh is hidden; for a "_rot" object this is its first child, since
			// g was replaced. The recursion still continues from t.
			if(g.renderer != null)
				g.renderer.enabled = false;
				
			createLiftsurfaces( t );
		}
	}
	
	/// <summary>
	/// Loads body.ac, fmodel.ac and colbody.ac from the model's data folder. Each is attached as
	/// the child "body", "fmodel" or "Colliders", and its name table is stored in mParams. A
	/// failure on the first two returns -1, while a missing collider file is only logged.
	/// </summary>
	public float loadModel()
	{	
		float rc = 0;
		ModelLoader ml = new ModelLoader();

		com.evnero.loaders.ac3d.AC3DModel m = null;	
		GameObject linkGo = null;

		try
		{
			m = ml.parseAC3D(appDataPath + modelDirName + "/data/", "body.ac" );
			linkGo = m.createGameObject();
			// A null result makes the next line throw; the catch then returns -1.
			if(linkGo == null)
				Debug.Log("load is NULL------------");
			linkGo.transform.parent = this.transform;
			linkGo.name = "body";
			mParams.bHT = m.ht;
		} 
		catch (Exception e)
		{
			Debug.Log(appDataPath + modelDirName + "/data/body/body");
			Debug.Log("===============AC3D======="+e.Message);
			rc = -1;
		}

		try
		{
			m = ml.parseAC3D(appDataPath + modelDirName + "/data/", "fmodel.ac" );
			linkGo = m.createGameObject();
			linkGo.transform.parent = this.transform;
			linkGo.name = "fmodel";
			mParams.fHT = m.ht;
		} 
		catch (Exception e)
		{
			Debug.Log("===============AC3D======="+e.Message);
			rc = -1;	// no model without its body and flight parts; the colliders may be left out
		}
		
		
		try
		{
			m = ml.parseAC3D(appDataPath + modelDirName + "/data/", "colbody.ac" );
			linkGo = m.createGameObject();
			linkGo.transform.parent = this.transform;
			linkGo.name = "Colliders";
			mParams.cHT = m.ht;
		} 
		catch (Exception e)
		{
			Debug.Log("===============AC3D======="+e.Message);
		}	

		return rc;
	}
	
	public Wind getWind()
	{
		if(ctx == null)
			return null;
			
		return ctx.wind;
	}
	
	/// <summary>
	/// Counts consecutive keys breakPart0, breakPart1 and so on up to the first missing one, with a
	/// limit of 100. With none, pd stays null. maxPartsCrashSpeed is the largest crashSpeed; for
	/// example, parts at 5 and 8 give 8, and Update's high-speed limit becomes 10.4.
	/// </summary>
	private void createBreakParts()
	{
		int n = 0;
		for(n=0; n<100; n++)
		{
			if(pr.getParamVal(null, "breakPart"+n) == null)
			{
				break;
			}
		}
		
		if(n == 0)
			return;
			
		pd = new PartData[n];
		
		maxPartsCrashSpeed = 0;
		int z;
		for(z=0; z<n; z++)
		{
			pd[z] = new PartData();
			pd[z].loadData( "breakPart" + z, pr );
			if(maxPartsCrashSpeed < pd[z].crashSpeed)
				maxPartsCrashSpeed = pd[z].crashSpeed;
		}
	}
	
	/// <summary>
	/// Every transform in the subtree whose name equals a record's partName is assigned to it; if
	/// several share a name, the last one visited wins.
	/// </summary>
	private void initBreakParts( Transform tr )
	{
		if(tr == null || pd == null)
			return;

		for(int i=0; i<pd.Length; i++)
		{
			if(tr.name == pd[i].partName)
			{
				pd[i].go = tr.gameObject;
			}
		}
		for(int i=0; i<tr.childCount; i++)
		{
			initBreakParts( tr.GetChild(i) );
		}
	}
	
	/// <summary>
	/// Depth-first search that includes tr itself and returns the first match, or null.
	/// </summary>
	private Transform findTransform( string name, Transform tr )
	{
		if(tr == null)
			return null;
			
		if(tr.name == name)
			return tr;
			
		Transform ftr = null;
		for(int i=0; i<tr.childCount; i++)
		{
			ftr = findTransform( name, tr.GetChild(i) );
			if(ftr != null)
			{
				return ftr;
			}
			
		}
		
		return null;
	}
	
	public void muteSound(bool m)
	{
		sound.muteSound(m);
	}

	public SoundControl sound = new SoundControl();

	bool notReady = true;

	// Update is called once per frame
	void Update ()
	{
		if(notReady)
		{
			return;
		}

		if(servos != null)
		{
			for(int i=0; i<servos.Length; i++)
			{
				servos[i].Update(Time.deltaTime);
			}
		}
	
		sound.Update(Time.deltaTime);

		if(shadow != null)
		{
			// The shadow follows the model in x and z, sitting at the context ground level plus
			// s_shift.
			shadow.GetComponent<Transform>().position = new Vector3(transform.position.x, ctx.groundLevel + s_shift, transform.position.z);

			float s_he = transform.position.y;
			if(s_he>s_height)
				s_he = s_height;
			
			if(s_he<0)
				s_he = 0;

			// The scale uses world y clamped to 0..s_height, with a floor of 0.1. With s_height
			// 10, y 4 gives 0.6, and y 12 gives 0, raised to 0.1. The result is multiplied by
			// s_scale1.
			s_scale2 = (s_height - s_he) / s_height;
						
			if(s_scale2<0.1f)
				s_scale2 = 0.1f;
			
			s_scale2 = s_scale1 * s_scale2;
				
			shadow.GetComponent<Transform>().localScale = new Vector3(s_scale2, 0, s_scale2);
		}
	
		if(pd != null)
		{
			// crashFlag is cleared every frame and set to 1 only in a frame where a crash is
			// handled. OnCollisionEnter ignores contacts while it is non-zero.
			ctx.crashFlag = 0; // standard case - model ready for crash event
		
			Collider c = null;
			
			for(int i=0; i<pd.Length; i++)
			{
				PartData t = pd[i];
				// colideFlag is 0 when free, 1 when a hit is waiting from OnCollisionEnter, and 2
				// when handled. The cases below are checked in order, and the first one that
				// matches wins.
				if(t.colideFlag == 1)
				{
					t.colideFlag = 2;
					
					Debug.Log("action starts on "+t.partName);
					// High speed crash, too much speed, every part breaks
					if(t.velocity.magnitude > (maxPartsCrashSpeed * 1.3f))
					{
						modelCrash = 1;
						breakAll = 1;
						Debug.Log( "Crash due to hign speed - modelCrash=true,breakAll=true" );
					}
					else if(t.pType == 20)
					{
						if(t.go != null)
							c = t.go.GetComponent<Collider>();
						if(c != null)
						{
							c.enabled = false;
							c.isTrigger = true;
						}
						modelCrash = 1;
						mainRotorCrash = 1;
						Debug.Log( "Crash due main rotor hit - modelCrash=true,mainRotorCrash=true" );
					}
					else if(t.pType == 10 && modelType==0)
					{
						tailRotorCrash = 1;
						Debug.Log( "Heli tail rotor break - tailRotorCrash=true" );
					}
					else if(t.pType == 10 && modelType == 1 || 
							t.partName.IndexOf("Prop")>=0 ||
							t.partName.IndexOf("prop")>=0)
					{
						if(t.go != null)
							c = t.go.GetComponent<Collider>();
						if(c != null)
							c.enabled = false;

						propCrash = 1;

						modelCrash = 1;
						
						Debug.Log( "Plane prop crash - modelCrash=true, propCrash=true" );
					}
					else if(t.pType == 1)
					{
						// For velocity (3,8,4), horVel is 5 and verVel is 2. Within both limits
						// the flag returns to 0, so the part can register later hits.
						float horVel = (float)Math.Sqrt(
								t.velocity.x * t.velocity.x +
								t.velocity.z * t.velocity.z);
						
						float verVel = Math.Abs(t.velocity.y)/4.0f;
						
						t.colideFlag = 0;
						
						if(t.horizontalSpeed < horVel ||
						   t.verticalSpeed < verVel)
						{
							t.colideFlag = 2;
							breakPart(t);
						}
					}
				}
			}
			
			// breakAll takes precedence over modelCrash in the same frame. Both move their flag to
			// 2, so each runs once.
			if(breakAll == 1)
			{
				breakAll = 2;
				
				Debug.Log( "breakAll=true - breakimng all parts " );
				
				for(int i=0; i<pd.Length; i++)
				{
					breakPart(pd[i]);
				}
				
				ctx.crashFlag = 1;
			}
			else if(modelCrash == 1)
			{
				modelCrash = 2;
				ctx.crashFlag = 1;
				Debug.Log( "modelCrash=true - check all parts and break if crash speed exceeded" );
				// Each part breaks when the whole body's speed exceeds that part's crashSpeed.
				for(int i=0; i<pd.Length; i++)
				{
					PartData t = pd[i];
						
					if(body.velocity.magnitude>t.crashSpeed)
					{
						Debug.Log( "modelCrash=true - break the part because crash speed exceeded" );
						breakPart(t);
					}
				}	
			}
			
			// rpm is set from outside this class; the blades break only after the rotor has nearly
			// stopped.
			if(mainRotorCrash == 1 && rpm < 0.1f && mainBladesBroken == 0)
			{
				breakMainBlades();
				mainBladesBroken = 1;
			}
		}
	}
	
	/// <summary>
	/// Blade 1 always breaks; blade 2 breaks with probability 0.3.
	/// </summary>
	private void breakMainBlades()
	{
		breakOneBlade( "mainblade1", "mainblade1a" );
		if(UnityEngine.Random.value < 0.3f)
			breakOneBlade( "mainblade2", "mainblade2a" );
	}
	
	/// <summary>
	/// Detaches two blade pieces. The first is hinged to the model body about its y axis, within
	/// ±25 degrees. The second is hinged to the first about z at the blade tip, within -25 to 45
	/// degrees. Both end with mass 0.015 and disabled colliders.
	/// </summary>
	private void breakOneBlade( string name1, string name2 )
	{
			Transform mb1 = findTransform(name1, transform);
			Transform mb1a = findTransform(name2, transform);
			
			if(mb1 == null)
				return;

			if(mb1a == null)
				return;

			GameObject gMb1 = mb1.gameObject;
			GameObject gMb1a = mb1a.gameObject;

			mb1.parent = null;

			gMb1.AddComponent<Rigidbody>();
			Rigidbody rb1 = gMb1.GetComponent<Rigidbody>();
			rb1.mass = 0.013f;
			rb1.useGravity = true;
			rb1.isKinematic = false;

			rb1.mass = 0.014f;
			
			Collider co1 = gMb1.GetComponent<Collider>();
			co1.enabled = false;

			rb1.mass = 0.015f;
			
			HingeJoint hj1 = gMb1.AddComponent<HingeJoint>();
			
			hj1.connectedBody = body;
			hj1.axis = new Vector3(0,1,0);
			hj1.useLimits = true;
			JointLimits jl = hj1.limits;
			jl.min = -25;
			jl.max = 25;
			hj1.limits = jl;

			float tipX = 0;
			MeshFilter mf = gMb1.GetComponent<MeshFilter>();
			if(mf != null)
			{
				Mesh m = mf.sharedMesh;
				if(m != null)
				{
					Vector3[] vv = m.vertices;
					if(vv!=null)
					{
						for(int i=0; i<vv.Length; i++)
						{
							// Keeps the signed x of the vertex farthest from the axis; for x
							// values -0.1 and 0.6 the tip is 0.6.
							if(Math.Abs(vv[i].x) > Math.Abs(tipX))
								tipX = vv[i].x;
						}
					}
				}
			}
			
			mb1a.parent = null;
			
			gMb1a.AddComponent<Rigidbody>();
			Rigidbody rb1a = gMb1a.GetComponent<Rigidbody>();
			rb1a.mass = 0.013f;
			rb1a.isKinematic = false;
			rb1a.useGravity = true;
			
			rb1a.mass = 0.014f;
			
			Collider co1a = gMb1a.GetComponent<Collider>();
			co1a.enabled = false;

			rb1a.mass = 0.015f;
			
			HingeJoint hj1a = gMb1a.AddComponent<HingeJoint>();
			
			hj1a.connectedBody = rb1;
			hj1a.axis = new Vector3(0,0,1);
			hj1a.anchor = new Vector3(tipX,0,0);
			hj1a.useLimits = true;
			JointLimits jl1a = hj1a.limits;
			jl1a.min = -25;
			jl1a.max = 45;
			hj1a.limits = jl1a;
	}
	
	/// <summary>
	/// Does nothing without a GameObject or when statusFlag is already 1. Otherwise it detaches the
	/// part and gives it a Rigidbody with random velocity (0..4, 0..20, 0..4). It also destroys the
	/// matching "_mov" flight surface in fmodel, so that surface no longer exists. Prop and movable
	/// disks are destroyed outright.
	/// </summary>
	private void breakPart(PartData pt)
	{
		string goNote = "  go is null";
		if(pt.go != null)
			goNote = " go is NOT NULL";
		
		Debug.Log("BreakPart name="+pt.partName + goNote);

		if(pt.go == null)
			return;
			
		if(pt.statusFlag==1)
			return;
			
		pt.statusFlag = 1;
		
		pt.go.transform.parent = null;
			
		pt.go.AddComponent<Rigidbody>();
		Rigidbody rb = pt.go.GetComponent<Rigidbody>();

		rb.collisionDetectionMode = CollisionDetectionMode.Continuous;

		float sx = UnityEngine.Random.value * 4;
		float sy = UnityEngine.Random.value * 20;
		float sz = UnityEngine.Random.value * 4;
		
		rb.velocity = new Vector3(sx, sy, sz);
		
		Transform movTr = findTransform(pt.partName+"_mov", fmodelObj.transform);
		
		if(movTr != null)
		{
			Destroy(movTr.gameObject);
			Debug.Log("flight surface destroyed: name="+pt.partName + "_mov");
		}
			
		if (pt.partName == "propdisk" || pt.partName == "movabledisk")
			Destroy(pt.go);
	}
	
	private void breakParts()
	{
		for(int i=0; i<pd.Length; i++)
		{
			if(pd[i].go != null)
			{	
				if(pd[i].modelSpeed < body.velocity.magnitude)
				{
					pd[i].go.AddComponent<Rigidbody>();
					pd[i].go.transform.parent = null;
					Rigidbody rb = pd[i].go.GetComponent<Rigidbody>();
					
					float sx = UnityEngine.Random.value * 4;
					float sy = UnityEngine.Random.value * 20;
					float sz = UnityEngine.Random.value * 4;
					
					rb.velocity = new Vector3(sx, sy, sz);
					
					Debug.Log("Breaking part name="+pd[i].partName);
				}
			}
		}	
	}

	/// <summary>
	/// Components step in a fixed order: transmitters, servos, gyros, mixers, motors, switches.
	/// Inside FixedUpdate, Time.deltaTime returns the fixed step, so motors get the same step as
	/// the rest.
	/// </summary>
	private void FixedUpdate()
	{
		if(notReady)
		{
			return;
		}
		
		// Angular velocity expressed in the model's own axes.
		localAngularVelocity = transform.InverseTransformDirection(body.angularVelocity);

		if(transmiters != null)
		{
			for(int i=0; i<transmiters.Length; i++)
			{
				transmiters[i].FixedUpdate(Time.fixedDeltaTime);
			}
		}

		if(servos != null)
		{
			for(int i=0; i<servos.Length; i++)
			{
				servos[i].FixedUpdate(Time.fixedDeltaTime);
			}
		}

		if(gyros != null)
		{
			for(int i=0; i<gyros.Length; i++)
			{
				gyros[i].FixedUpdate(Time.fixedDeltaTime);
			}
		}

		if(mixers != null)
		{
			for(int i=0; i<mixers.Length; i++)
			{
				mixers[i].FixedUpdate(Time.fixedDeltaTime);
			}
		}

		if(motors != null)
		{
			for(int i=0; i<motors.Length; i++)
			{
				motors[i].FixedUpdate(Time.deltaTime);
			}
		}

		if(switches != null)
		{
			for(int i=0; i<switches.Length; i++)
			{
				switches[i].FixedUpdate(Time.fixedDeltaTime);
			}
		}
		
		// Applied once on the first physics step. Setting inertiaTensor from the "dimensions"
		// parameter replaces the tensor Unity derives from the colliders. Rigidbody drag and
		// angular drag are zeroed.
		if(massParamsSet == 0)
		{
			massParamsSet = 1;
			body.centerOfMass = new Vector3( 0,0,0 );
			body.centerOfMass = pr.getParamVect( body.centerOfMass, "centerOfGravity", 0);
			body.mass = pr.getParamNum( body.mass, "modelMass" );
			
			body.inertiaTensorRotation = Quaternion.identity;
			body.inertiaTensor = pr.getParamVect(body.inertiaTensor, "dimensions", 0) * 1.0f;

			body.drag = 0;
			body.angularDrag = 0;
		}
	}
	private int massParamsSet = 0;
	
	/// <summary>
	/// Uses the flat ground level from the context; for example, y 3.5 over ground 1 gives 2.5.
	/// </summary>
	public float getGroundDistance( Vector3 worldPos )
	{
		return (worldPos.y - ctx.groundLevel);
	}

	private float maxColSpeed = 0;
	
	/// <summary>
	/// Ignored before setup, with no contacts, while a crash is being handled, or without break
	/// parts. For each contact, the ground sensors registered in gsHT under either collider's name
	/// are notified. Each free part whose name matches either collider is marked as hit, and it
	/// stores the collision's relative velocity for Update.
	/// </summary>
	private void OnCollisionEnter( Collision collision )
	{
		if(notReady)
		{
			return;
		}
		
		if(collision == null)
			return;
		
		if(collision.contacts == null)
			return;
			
		if(collision.contacts.Length == 0)
			return;
			
		if(ctx.crashFlag != 0)
			return;
			
		if(pd == null)
			return;
			
		maxColSpeed = 0;
		for(int i=0; i<collision.contacts.Length; i++)
		{
			ContactPoint cp = collision.contacts[i];
			GroundSensor gs = null;
			
			gs = (GroundSensor)gsHT[cp.thisCollider.name];
			if(gs != null)
				gs.colided();

			gs = (GroundSensor)gsHT[cp.otherCollider.name];
			if(gs != null)
				gs.colided();

			for(int j=0; j<pd.Length; j++)
			{
				if(cp.thisCollider.name.Equals(pd[j].partName) ||
				   cp.otherCollider.name.Equals(pd[j].partName))
				{
					if(pd[j].colideFlag == 0)
					{
						pd[j].colideFlag = 1;
						pd[j].velocity = collision.relativeVelocity;
						
						if(maxColSpeed < collision.relativeVelocity.magnitude)
							maxColSpeed = collision.relativeVelocity.magnitude;
					}
				}
			}
			
		}
	}
}
