/*
 * Parses sectioned parameter text into a two-level table of component records, builds a per-part
 * record for each breakPart line, and simulates a helicopter main rotor with a lagging flybar.
 * loadParams must run first, because the lookup methods, loadGONodes and listParams all read the
 * table it creates. Each ParamsRecord holds one component's key-to-values table, and the physics
 * parts read their settings from it with fallback defaults. PhysicsMainRotor reads its settings in
 * Init and then finds its aileron and elevator sources by name and type in findControllingPart. On
 * every physics tick it reads stick input, advances the flybar, and pushes cyclic force couples
 * onto the shared body.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Owns the parsed parameter table and three GameObject lookups that loadGONodes attaches to the
/// component records.
/// </summary>
public class ModelParams {

    /// <summary>
    /// Sentinel that the numeric getters return when a key is missing or cannot be parsed, so
    /// callers must compare against it rather than test for zero; vErr carries the same value in
    /// all three components.
    /// </summary>
    public static float P_ERR = -99999f;
    public static Vector3 vErr = new Vector3(P_ERR,P_ERR,P_ERR);

    private string[] paramLines;
    /// <summary>
    /// Outer keys are component types; inner keys are component names. The inner values are
    /// ParamsRecord objects whose ht maps each parameter key to the string tokens that follow it.
    /// </summary>
    private Hashtable paramsHT;

    private string appDataPath = string.Empty;
    private string modelDirName = string.Empty;

    /// <summary>
    /// bHT, cHT and fHT are read only by loadGONodes, using the component name followed by "_rot"
    /// as the key, so they must be filled before that call.
    /// </summary>
    private Hashtable bHT_ = new Hashtable();
    public Hashtable bHT { set { bHT_ = value; } get { return bHT_; } }

    private Hashtable cHT_ = new Hashtable();
    public Hashtable cHT { set { cHT_ = value; } get { return cHT_; } }

    private Hashtable fHT_ = new Hashtable();
    public Hashtable fHT { set { fHT_ = value; } get { return fHT_; } }



    public ModelParams() {

    }

    public void setPaths(string p1, string p2) {
        appDataPath = p1;
        modelDirName = p2;
    }
    public void setParamLines(string[] p) {
        paramLines = p;
    }

    /// <summary>
    /// Returns 0 on success and -1 if an exception escapes, and each call replaces the whole table.
    /// Example: "#begin rotor.rotor1" followed by "rpm 1500 2000" stores {"1500","2000"} under
    /// paramsHT["rotor"]["rotor1"].ht["rpm"].
    /// </summary>
    public float loadParams(string[] plines) { 
        Hashtable componentTypeHT = null;
        paramLines = plines;
        try { 
            paramsHT = new Hashtable();  //     главный параметрический хеш
            /* параметрический хеш имеет два уровня */
            /* Верхний - ключ - тип компонента, например rotor или lifter или screw        */
            /* Верхний - значение - ссылка на нижний параметрический хеш                   */
            /* нижний - ключ - имя компонента, например rotor1 или lfter1 или engine       */
            /* нижний - значение - ссылка на хеш с пользовательскими параметрами компонента */

            Debug.Log("=================="+"lines=" +paramLines.Length);
            if (paramLines == null) return -1;
            int i = 0;
            int j = 0;
            int k = 0;
            string line;
            string line1;
            string curType = string.Empty;
            string curComp = string.Empty;
            string curOption = string.Empty;
            int breakPartCount = 0;

            for (i=0; i < paramLines.Length; i++) {
                line1 = paramLines[i].Trim();
                if (line1.Length == 0) continue;
                // A line starting with // is skipped entirely; a later // cuts off the rest of the
                // line as a comment.
                j = line1.IndexOf("//");
                if (j == 0) continue;
                if (j >  0) {
                    line = line1.Substring(0,j);
                } 
                else {
                    line = line1;
                }
                char[] charSeparators = new char[] { ' ' };
                string[] tokens = line.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
                if (tokens == null) continue;
                // Every kept line needs a key plus at least one value. The same holds for #begin
                // and #end, which take effect only with a second token.
                if (tokens.Length < 2) continue;
                if (tokens[0] == "#begin") {
                    curOption = tokens[1];
                    continue;		
                }
                if (tokens[0] == "#end") {
                    curOption = string.Empty;
                    continue;		
                }
                // Lines outside a #begin/#end section carry no component, so they are ignored.
                if (curOption == string.Empty) continue;
                // values holds only the values; the key in tokens[0] is dropped from it.
                string[] values = new string[tokens.Length-1];
                for (j=0; j<values.Length; j++) {
                    values[j]= tokens[j+1];
                }

                // Each breakPart key gets a running suffix (breakPart0, breakPart1, ...) so
                // several parts can coexist in one record. The counter runs across all sections of
                // the text, and it advances even if the section header is rejected below.
                if (tokens[0] == "breakPart") {
                    tokens[0] = tokens[0]+breakPartCount;
                    breakPartCount ++;
                }

		        // The special section "params" is filed under type "params" and component
		        // "params".
		        if (curOption == "params") {
                    curType = "params";
                    curComp = "params";
		        } 
                else {
                    // Splits at the first dot: "rotor.rotor1" gives type "rotor" and name
                    // "rotor1", and "a.b.c" gives "a" and "b.c". With no dot or a leading dot, the
                    // section is cleared so its later lines are skipped until the next #begin.
                    k = curOption.IndexOf(".");
                    if (k <= 0) {
                        curOption = string.Empty;
                        Debug.Log("bad begin statement:" + line);
                        continue;
                    }
                    curType = curOption.Substring(0,k);
                    curComp = curOption.Substring(k+1);
                }

                // Tables are created on first use, so two sections with the same type and name
                // merge into one record.
                componentTypeHT = (Hashtable) paramsHT[curType];
                if (componentTypeHT == null) {
                    componentTypeHT = new Hashtable();
                    paramsHT.Add(curType,componentTypeHT);
                }
                ParamsRecord componentPR = (ParamsRecord)componentTypeHT[curComp];
                if (componentPR == null) {
                    componentPR = new ParamsRecord();
                    componentPR.ht = new Hashtable();
                    componentTypeHT.Add(curComp, componentPR);
                }
                // Hashtable.Add throws on a repeated key; the exception is swallowed, so the first
                // occurrence of a key in a component wins.
                try {
                    componentPR.ht.Add(tokens[0],values);
                } catch (Exception e) {}
            }
        } catch(Exception e) {
            // The load stops at the first unexpected error, and paramsHT keeps only the entries
            // parsed before it.
            Debug.Log("loadParams: e=" + e.Message);
            return -1f;
        }
        return 0f;
    }

    /// <summary>
    /// Attaches GameObjects to every record by looking up the component name plus "_rot", for
    /// example "rotor1_rot". A missing key leaves the field null, since a Hashtable returns null
    /// for absent keys.
    /// </summary>
    public void loadGONodes() {
        string[] types = getComponentTypes();
        for (int i=0; i<types.Length; i++) {
            string[] comps = getComponentNames(types[i]);
            for (int j=0; j<comps.Length; j++) {
                ParamsRecord pr = getComponentPR(types[i],comps[j]);
                string cname = comps[j];
                pr.bObj = (GameObject)bHT[cname+"_rot"];
                pr.cObj = (GameObject)cHT[cname+"_rot"];
                pr.fObj = (GameObject)fHT[cname+"_rot"];
                continue;			
            }
        }
    }

    /// <summary>
    /// Logs only the first value of each key, so extra tokens are not shown.
    /// </summary>
    public void listParams() {
        Hashtable componentNameHT = null;
        string[] types = getComponentTypes();
        for (int i=0; i<types.Length; i++) {
            Debug.Log("============================== comp="+types[i]);
            string[] comps = getComponentNames(types[i]);
            for (int j=0; j<comps.Length; j++) {
                Debug.Log("   ---- comp name="+comps[j]);
                componentNameHT = getComponentHT(types[i],comps[j]);
                foreach (DictionaryEntry entry in componentNameHT) {
                    Debug.Log("               param name="+entry.Key+" value="+((string[])entry.Value)[0]);
                }	
                continue;			
            }
        }
    }

    /// <summary>
    /// Returns null when either the type or the name is unknown.
    /// </summary>
    public ParamsRecord getComponentPR(string compType, string compName) {
        Hashtable componentTypeHT = null;
        componentTypeHT = (Hashtable)paramsHT[compType];
        if (componentTypeHT == null) return null;
        return (ParamsRecord)componentTypeHT[compName];
    }

    public Hashtable getComponentHT(string compType, string compName) {
        Hashtable componentTypeHT = null;
        componentTypeHT = (Hashtable)paramsHT[compType];
        if (componentTypeHT == null) return null;
        ParamsRecord componentPR = (ParamsRecord)componentTypeHT[compName];
        if (componentPR==null) return null;
        return componentPR.ht;
    }

    /// <summary>
    /// Requires loadParams to have run, because paramsHT is created there; the order of the
    /// returned names follows the Hashtable and is not fixed.
    /// </summary>
    public string[] getComponentTypes() {
        string[] compTypes = new string[paramsHT.Count];
        paramsHT.Keys.CopyTo(compTypes,0);
        return compTypes;
    }

    /// <summary>
    /// Returns null for an unknown type, and callers that loop over the result must handle that
    /// case.
    /// </summary>
    public string[] getComponentNames(string compType) {
        Hashtable componentTypeHT = (Hashtable) paramsHT[compType];
        if (componentTypeHT == null) return null;
        string[] compNames = new string[componentTypeHT.Count];
        componentTypeHT.Keys.CopyTo(compNames,0);
        return compNames;
    }

    public float getParamNum(string compType, string compName, string key) {
        return getParamNum(compType, compName, key, 0);
    }

    /// <summary>
    /// An index past the end is clamped to the last value: asking for index 5 of {"1","2","3"}
    /// parses "3". A negative index fails inside the try block and yields P_ERR.
    /// </summary>
    public float getParamNum(string compType, string compName, string key, int ind) {
        if (key == null) return ModelParams.P_ERR;
        float val1 = 0;
        Hashtable componentNameHT = getComponentHT(compType, compName);
        if (componentNameHT == null) return ModelParams.P_ERR;
        string[] values = (string[])componentNameHT[key];
        if (values == null) return ModelParams.P_ERR;
        if (values.Length == 0) return ModelParams.P_ERR;
        if (ind >= values.Length ) ind = values.Length -1;
        val1 = 0;
        try {
            val1 = float.Parse(values[ind], System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e) {
            val1 = ModelParams.P_ERR;
        }
        return val1;
    }

    /// <summary>
    /// Values are read as consecutive triples and ind selects one of them, clamped to the last full
    /// triple. With seven values there are 7/3 = 2 triples, so ind 5 reads tokens 3 to 5. With
    /// fewer than three values the clamp gives -1, the indexing throws, and vErr is returned.
    /// </summary>
    public Vector3 getParamVect(string compType, string compName, string key, int ind) {
        if (key == null) return ModelParams.vErr;
        float val1 = 0;
        float val2 = 0;
        float val3 = 0;
        Hashtable componentNameHT = getComponentHT(compType, compName);
        if (componentNameHT == null) return ModelParams.vErr;
        string[] values = (string[])componentNameHT[key];
        if (values == null) return ModelParams.vErr;
        if (values.Length == 0) return ModelParams.vErr;
        if (ind >= values.Length/3 ) ind = values.Length/3 -1;
        try {
            val1 = float.Parse(values[ind*3], System.Globalization.CultureInfo.InvariantCulture);
            val2 = float.Parse(values[ind*3+1], System.Globalization.CultureInfo.InvariantCulture);
            val3 = float.Parse(values[ind*3+2], System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e) {
            return ModelParams.vErr;
        }
        return new Vector3(val1,val2,val3);
    }

    public string getParamVal(string compType, string compName, string key) {
        return getParamVal(compType, compName, key, 0);
    }

    /// <summary>
    /// Returns null for any missing level, and clamps the index to the last token as getParamNum
    /// does.
    /// </summary>
    public string getParamVal(string compType, string compName, string key, int ind) {
        if (key == null) return null;
        Hashtable componentNameHT = getComponentHT(compType, compName);
        if (componentNameHT == null) return null;
        string[] values = (string[])componentNameHT[key];
        if (values == null) return null;
        if (values.Length == 0) return null;
        if (ind >= values.Length ) ind = values.Length -1;
        return values[ind];
    }


    /// <summary>
    /// Loads a TextAsset from a Resources folder and splits it into lines ready for loadParams. It
    /// returns null when the asset is absent or has no lines.
    /// </summary>
    public string[] readResourceText(string respath) { 
        StringReader textReader = null;
        List<string> lines = new List<string>();

        TextAsset res = (TextAsset) Resources.Load(respath, typeof(TextAsset));
        if (res ==  null) return null;
        textReader = new StringReader(res.text);
        if (textReader == null) return null;
        string line;
        while ( (line = textReader.ReadLine()) != null) { 
            lines.Add(line);
        }
        if (lines.Count==0) return null;
        return lines.ToArray();
    }

}


/// <summary>
/// Holds one component's parameter table together with the scene objects and physics part linked to
/// it; pType is a float so it can be compared with the T_ constants.
/// </summary>
public class ParamsRecord { 

    public readonly float T_PROPELLER = 0;
    public readonly float T_LIFTSURFACE = 1;
    public readonly float T_TAILROTOR = 2;
    public readonly float T_MAINROTOR = 3;
    public readonly float T_DRAGSPHERE = 4;

    /// <summary>
    /// Same value as ModelParams.P_ERR, so a result from either class can be tested against either
    /// sentinel.
    /// </summary>
    public static float P_ERR = -99999f;

    public static Vector3 vErr = new Vector3(P_ERR,P_ERR,P_ERR);

    protected Hashtable ht_;
    public Hashtable ht { set { ht_ = value; } get { return ht_; } }

    private bool updated_;

    public bool updated { set{updated_=value;} get {return updated_; } }

    private GameObject bObj_;
    private GameObject cObj_;
    private GameObject fObj_;

    public GameObject bObj { set { bObj_ = value; } get { return bObj_; } }
    public GameObject cObj { set { cObj_ = value; } get { return cObj_; } }
    public GameObject fObj { set { fObj_ = value; } get { return fObj_; } }

    private PhysicsPart pPart_;
    private float pType_;

    public PhysicsPart pPart { set { pPart_ = value; } get { return pPart_; } }
    public float pType { set { pType_ = value; } get { return pType_; } }

    public ParamsRecord () { 
        updated_ = false;	
    }

    /// <summary>
    /// These fallback overloads return notFoundValue whenever the lookup yields P_ERR, so a stored
    /// value of exactly -99999 is also treated as missing.
    /// </summary>
    public float getParamNum (float notFoundValue, string key) { 
        float res = getParamNum (key,0);
        if (res != P_ERR ) return res;
        return notFoundValue;
    }

    public float getParamNum (float notFoundValue, string key, int ind) { 
        float res = getParamNum (key,ind);
        if (res != P_ERR ) return res;
        return notFoundValue;
    }

    /// <summary>
    /// Unlike ModelParams.getParamNum, an index past the end returns P_ERR instead of clamping,
    /// which lets callers fall back to a default for missing trailing columns. ht must be set
    /// before the first call.
    /// </summary>
    public float getParamNum (string key, int ind) { 
        if (key == null) return ParamsRecord.P_ERR;
        float val1 = 0;
        string[] values = (string[])this.ht_[key];
        if (values == null) return ParamsRecord.P_ERR;
        if (values.Length == 0) return ParamsRecord.P_ERR;
        if (ind >= values.Length ) return ParamsRecord.P_ERR;
        val1 = 0;
        try {
            val1 = float.Parse(values[ind], System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e) {
            val1 = ParamsRecord.P_ERR;
        }
        return val1;
    }

    /// <summary>
    /// notFound is returned only when parsing fails, including the case of fewer than three values.
    /// A null key, a missing key or an empty value list returns vErr instead.
    /// </summary>
    public Vector3 getParamVect (Vector3 notFound, string key, int ind) {
        if (key == null) return ParamsRecord.vErr;
        float val1 = 0;
        float val2 = 0;
        float val3 = 0;
        string[] values = (string[])this.ht_[key];
        if (values == null) return ParamsRecord.vErr;
        if (values.Length == 0) return ParamsRecord.vErr;
        if (ind >= values.Length/3 ) ind = values.Length/3 -1;
        try {
            val1 = float.Parse(values[ind*3], System.Globalization.CultureInfo.InvariantCulture);
            val2 = float.Parse(values[ind*3+1], System.Globalization.CultureInfo.InvariantCulture);
            val3 = float.Parse(values[ind*3+2], System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e) {
            return notFound;
        }
        return new Vector3(val1,val2,val3);
    }

    /// <summary>
    /// Falls back to notFound when the key is null or absent; a present key never yields null,
    /// because the index is clamped.
    /// </summary>
    public string getParamVal(string notFound, string key) { 
        string res = getParamVal(key,0);
        if (res != null)  return res;
        return notFound;
    }

    public string getParamVal(string notFound, string key, int ind) { 
        string res = getParamVal(key,ind);
        if (res != null)  return res;
        return notFound;
    }

    /// <summary>
    /// Clamps the index to the last token, so a present key always returns some value.
    /// </summary>
    public string getParamVal(string key, int ind) { 
        if (key == null) return null;
        string[] values = (string[])this.ht_[key];
        if (values == null) return null;
        if (values.Length == 0) return null;
        if (ind >= values.Length ) ind = values.Length -1;
        return values[ind];
    }
}

/// <summary>
/// Settings for one breakable part, read from a single renamed breakPart line; the initializer
/// values act as defaults for absent columns.
/// </summary>
public class PartData {

    public  float horizontalSpeed =  1000f;
    public  float verticalSpeed =  1000f;
    public  float crashSpeed =  1000f;
    public  float breakForce =  100f;

    public  float ROTOR_DISK = 1f;

    // from def file
    public  string bpn = "breakPart";
    public  string partName = string.Empty;
    public  float pType = 0;
    public  float pMass = 1;

    //calculated in the model
    public  Vector3 velocity = new Vector3();
    public  float cForce = 0;
    public  float actionFlag = 0;
    public  float colideFlag = 0;
    public  float statusFlag = 0;

    // from intersection scan
    public  GameObject go = null;

    // linking between parts
    public float partNum = 0;
    public float childPartNum1 = 0;
    public float childPartNum2 = 0;

    public float modelSpeed = 0;

    public PartData () { 
    }

    /// <summary>
    /// Column layout: 0 name, 1 type, 2 horizontal speed, 3 vertical speed, 4 crash speed, 5 break
    /// force, 6 mass, 7 part number, 8 and 9 child part numbers. Example: "breakPart tail 2 5"
    /// yields partName "tail", pType 2 and horizontalSpeed 5, while the later columns keep their
    /// defaults because the numeric getter returns P_ERR past the end.
    /// </summary>
    public void loadData(string bname, ParamsRecord pr) {
        bpn = bname;
        partName = pr.getParamVal ("noname",bpn,0);		
        pType = pr.getParamNum (pType,bpn,1);		
        horizontalSpeed = pr.getParamNum (horizontalSpeed,bpn,2);		
        verticalSpeed = pr.getParamNum (verticalSpeed,bpn,3);		
        crashSpeed = pr.getParamNum (crashSpeed,bpn,4);		
        breakForce = pr.getParamNum (breakForce,bpn,5);		
        pMass = pr.getParamNum (pMass,bpn,6);

        partNum = pr.getParamNum (partNum,bpn,7);
        childPartNum1 = pr.getParamNum (childPartNum1,bpn,8);
        childPartNum2 = pr.getParamNum (childPartNum2,bpn,9);


    }
}

/* physics model component class */  
public class PhysicsPart : MonoBehaviour, ControlDataInterface { 
    protected ParamsRecord pr_;

    protected ModelControl mctx_;
    public  ModelControl mctx { set {mctx_ = value; } get { return mctx_; } }

    protected float debug_ = 0;
    public  float debug { set {debug_ = value; } get { return debug_; } }

    protected string name_ = string.Empty;
    protected string type_ = string.Empty;

    /// <summary>
    /// This name hides the inherited UnityEngine.Object.name, so it stores its own string;
    /// findControllingPart matches parts against this value, not against the GameObject name.
    /// </summary>
    public string name { set {name_ = value; } get { return name_; } }
    public string type { set {type_ = value; } get { return type_; } }

    public ParamsRecord pr {set {pr_ = value; } get { return pr_; } }

    public PhysicsPart() { 
    }

    /// <summary>
    /// The base part reports no channels and returns 0 for every channel.
    /// </summary>
    public float getNumberOfChannels() {
        return 0;
    }

    public float getControlData(float channel) {
        return 0;
    }
}


/*  Fly Bar - virtual part simulating Fly Bar behavior */

public class PhysicsFlyBar : MonoBehaviour { 
    /// <summary>
    /// Flybar tilt relative to the rotor, in radians, kept within plus or minus tiltAngleMax.
    /// </summary>
    private float xAngle = 0f;
    private float zAngle = 0f;
    private float xSwashAngle = 0f;
    private float zSwashAngle = 0f;
    private float dt = 0f;

    private float tiltAngleMax = 0.5f;
    private Vector3 rotSpd = new Vector3();
    /// <summary>
    /// rotDistance accumulates the rotor's rotation from every tick; fbRotDistance is the flybar's
    /// own accumulated orientation, which trails it.
    /// </summary>
    private Vector3 rotDistance = new Vector3();

    private Vector3 fbRotSpd = new Vector3();
    private Vector3 fbRotDistance = new Vector3();

    private float oneDeg = 0.017453292f;

    /// <summary>
    /// Lag time constant: each tick closes dt/delayCoef of the gap between the flybar and its
    /// target, so it must be nonzero.
    /// </summary>
    private float delayCoef = 0.3f;

    private Vector3  normVect= new Vector3();

    public PhysicsFlyBar() { 
        init();
    }

    void Start () {
    }

    void Update () {
    }

    /// <summary>
    /// Zeroes the accumulated rotations and the tilt; the swash angles and settings are left as
    /// they are.
    /// </summary>
    public void init() {
        this.rotSpd = this.rotSpd * 0f;
        this.rotDistance = this.rotDistance * 0f;
        this.fbRotSpd = this.fbRotSpd * 0f;
        this.fbRotDistance = this.fbRotDistance * 0f;
        xAngle = 0f;
        zAngle = 0f;
    }

    /* alternative method without whiles */

    public void  updateV3 ( float dt, Vector3 rotSpdForDeltaTime, float xSwashAngle1, float zSwashAngle1, float delay) {
        // Acts as a first-order lag, moving the flybar toward the rotor orientation plus the swash
        // input. Example: with dt 0.02, delay 0.15 and a gap of 0.1 rad, the flybar moves 0.0133
        // rad this tick.
        this.delayCoef = delay;
        // The negated swash fields are read only by update; updateV3 uses the raw arguments
        // directly.
        this.xSwashAngle = - xSwashAngle1;
        this.zSwashAngle = - zSwashAngle1;
        this.rotSpd = rotSpdForDeltaTime;
        this.dt = dt;

        this.rotDistance = this.rotDistance + this.rotSpd;

        this.fbRotDistance.x = this.fbRotDistance.x + (rotDistance.x + xSwashAngle1 - this.fbRotDistance.x)* dt/this.delayCoef ;
        this.fbRotDistance.z = this.fbRotDistance.z + (rotDistance.z + zSwashAngle1 - this.fbRotDistance.z)* dt/this.delayCoef ;
        // Keeps the flybar within tiltAngleMax of the rotor, so the relative angle computed next
        // already lies in that range before its own clamp.
        if ( this.fbRotDistance.x > this.rotDistance.x+tiltAngleMax ) this.fbRotDistance.x =  this.rotDistance.x+tiltAngleMax;
        if ( this.fbRotDistance.x < this.rotDistance.x-tiltAngleMax ) this.fbRotDistance.x =  this.rotDistance.x-tiltAngleMax;
        if ( this.fbRotDistance.z > this.rotDistance.z+tiltAngleMax ) this.fbRotDistance.z =  this.rotDistance.z+tiltAngleMax;
        if ( this.fbRotDistance.z < this.rotDistance.z-tiltAngleMax ) this.fbRotDistance.z =  this.rotDistance.z-tiltAngleMax;

        this.xAngle = this.rotDistance.x - this.fbRotDistance.x;
        this.zAngle = this.rotDistance.z - this.fbRotDistance.z;

        if ( this.xAngle > tiltAngleMax ) this.xAngle = tiltAngleMax;
        if ( this.xAngle <-tiltAngleMax ) this.xAngle = -tiltAngleMax;
        if ( this.zAngle > tiltAngleMax ) this.zAngle = tiltAngleMax;
        if ( this.zAngle <-tiltAngleMax ) this.zAngle = -tiltAngleMax;

    }

    /* 
     * rotSpdForDeltaTime - vector of angles to rotate flybar in one tick of time
     * xSwashAngle, zSwashAngle - angles to rotate flybar because of inertia and because of main rotor control
     * call this method every physics tick
     * computes new angle of flybar each time based on old angle, 
     * swash angle and direction and angularSpeed of main rotor rotation
     */

    public void  update ( float dt, Vector3 rotSpdForDeltaTime, float xSwashAngle1, float zSwashAngle1, float delay) {

        // Here the lag acts on the relative angle, which decays toward the negated swash angle.
        // fbRotDistance is then rebuilt from that angle so the two stay consistent.
        this.delayCoef = delay;

        this.xSwashAngle = - xSwashAngle1;
        this.zSwashAngle = - zSwashAngle1;
        this.rotSpd = rotSpdForDeltaTime;

        this.dt = dt;

        this.rotDistance = this.rotDistance + this.rotSpd;

        if ( this.fbRotDistance.x > this.rotDistance.x+tiltAngleMax ) this.fbRotDistance.x =  this.rotDistance.x+tiltAngleMax;
        if ( this.fbRotDistance.x < this.rotDistance.x-tiltAngleMax ) this.fbRotDistance.x =  this.rotDistance.x-tiltAngleMax;
        if ( this.fbRotDistance.z > this.rotDistance.z+tiltAngleMax ) this.fbRotDistance.z =  this.rotDistance.z+tiltAngleMax;
        if ( this.fbRotDistance.z < this.rotDistance.z-tiltAngleMax ) this.fbRotDistance.z =  this.rotDistance.z-tiltAngleMax;

        this.xAngle = this.rotDistance.x - this.fbRotDistance.x;
        this.zAngle = this.rotDistance.z - this.fbRotDistance.z;

        this.xAngle = this.xAngle - (xAngle - xSwashAngle )* dt/this.delayCoef ;
        this.zAngle = zAngle - (zAngle - zSwashAngle )* dt/this.delayCoef ;

        if ( this.xAngle > tiltAngleMax ) this.xAngle = tiltAngleMax;
        if ( this.xAngle <-tiltAngleMax ) this.xAngle = -tiltAngleMax;
        if ( this.zAngle > tiltAngleMax ) this.zAngle = tiltAngleMax;
        if ( this.zAngle <-tiltAngleMax ) this.zAngle = -tiltAngleMax;

        this.fbRotDistance.x = this.rotDistance.x - this.xAngle;
        this.fbRotDistance.z = this.rotDistance.z - this.zAngle;


    }

    public void setDelay (float x) { 
        delayCoef = x;
    }

    /// <summary>
    /// Returns an upward vector tilted by twice the flybar angles, with the axes crossed: x comes
    /// from zAngle and z from minus xAngle. It is not normalized, so its length grows with tilt.
    /// </summary>
    public Vector3 getNormal () { 
        normVect.x = zAngle*2;
        normVect.y = 0.5f;
        normVect.z = -xAngle*2;

        return normVect;
    }

    /// <summary>
    /// Takes degrees and stores radians, so 30 gives about 0.5236. A value of 0 would make
    /// getXAngle and getZAngle divide by zero.
    /// </summary>
    public void setMaxTiltAngleDeg (float f) {
        tiltAngleMax = f*oneDeg;
    }

    public float getMaxTiltAngleDeg () {
        return tiltAngleMax/oneDeg;
    }

    /// <summary>
    /// Tilt as a fraction of the maximum, in the range -1 to 1.
    /// </summary>
    public float getXAngle () { 
        return xAngle/tiltAngleMax;
    }

    public float getZAngle () { 
        return zAngle/tiltAngleMax;
    }
}




/* Emulation of main rotor rotation and direction with simplified flybar model */

public class PhysicsMainRotor: PhysicsTailRotor {

    private float controlData1 = 0f;
    private float controlData2 = 0f;
    /// <summary>
    /// Latest stick values, kept between ticks; they stay at 0 while no controlling part has been
    /// found.
    /// </summary>
    private float elevControl = 0f;
    private float ailControl = 0f;

    /// <summary>
    /// Set by findControllingPart; while one is null, the matching control input is never read.
    /// </summary>
    private ControlDataInterface controllingPartAile = null;
    private ControlDataInterface controllingPartElev = null;

    /// <summary>
    /// Rotor phase in radians, advanced each tick and wrapped into the range 0 to 2π.
    /// </summary>
    private float mainRotorStep = 0f;
    private float rotXOld = 0f;
    private float rotZOld = 0f;
    private float cyclicDragForce = 0f;
    private float rotorFlexCoef = 0f;  // coefficient of rotor flexing effect (when rotor is blocked and control is applied inducing helicopter to shake) - like parts flex in realphys l2 code
    private float rotFlexCoef = 0f;   // like conning in realphys l2 code    

    /// <summary>
    /// Driven directly from FixedUpdate through updateV3; its own Unity callbacks do nothing.
    /// </summary>
    private PhysicsFlyBar pFlyBar = new PhysicsFlyBar();

    /// <summary>
    /// The input channel, name and type defaults are replaced in Init by the keys of the same
    /// names.
    /// </summary>
    private float inputAileChanel = 1f;
    private string inputAileName = "none";
    private string inputAileType = "none";
    private float inputElevChanel = 1f;
    private string inputElevName = "none";
    private string inputElevType = "none";
    private float propDragAdjustment = 0.5f;

    private float visualRotorDiskTiltCoef = 1.0f;
    private float visualRotorConningCoef = 1.0f;
    private float cyclicDragCoef = 1.0f;

    private float bladeFlapCoef = 0.8f;
    private float bladeFlapDegree = 3f;

    private float flybarTiltAngle = 30f;
    private float flybarHillerCoef = .5f;
    private float flybarPaddleCoef = 1.0f;
    private float flybarWeightCoef = 1.0f;
    private float cyclicForceCoef = 1.0f;

    /// <summary>
    /// The x and z components hold the visual disk tilt, and y holds the rotor phase from
    /// getPropPosition.
    /// </summary>
    private Vector3 mainRotTilt_ = new Vector3();
    public Vector3 mainRotorTilt { set { mainRotTilt_ = value; } get { return mainRotTilt_; } }
    private float pi2 = 2*Mathf.PI;

    public PhysicsMainRotor() {
        type = "mainrotor";
        name = "noname";
    }

    public PhysicsMainRotor(string t, string n) : base (t,n) {
        type = t;
        name = n;
    }

    public void Start () {
        base.Start();
    }

    /// <summary>
    /// Each getParamNum or getParamVal call falls back to the field's current value when its key is
    /// missing. Init must run before findControllingPart, because it loads the names and types that
    /// the search matches on.
    /// </summary>
    override public void Init () {
        base.Init();
        inputAileChanel = pr.getParamNum (inputAileChanel,"inputAileChanel");
        inputAileName = pr.getParamVal (inputAileName,"inputAileName");
        inputAileType = pr.getParamVal (inputAileType,"inputAileType");
        inputElevChanel = pr.getParamNum (inputElevChanel,"inputElevChanel");
        inputElevName = pr.getParamVal (inputElevName,"inputElevName");
        inputElevType = pr.getParamVal (inputElevType,"inputElevType");

        visualRotorDiskTiltCoef = pr.getParamNum (visualRotorDiskTiltCoef,"visualRotorDiskTiltCoef");
        visualRotorConningCoef = pr.getParamNum (visualRotorConningCoef,"visualRotorConningCoef");
        cyclicDragCoef = pr.getParamNum (cyclicDragCoef,"cyclicDragCoef");
        cyclicForceCoef = pr.getParamNum (cyclicForceCoef,"cyclicForceCoef");
        rotorFlexCoef = pr.getParamNum (rotorFlexCoef,"rotorFlexCoef");

        flybarTiltAngle = pr.getParamNum (flybarTiltAngle,"flybarTiltAngle");
        pFlyBar.setMaxTiltAngleDeg (flybarTiltAngle);
        flybarHillerCoef = pr.getParamNum (flybarHillerCoef,"flybarHillerCoef");
        flybarPaddleCoef = pr.getParamNum (flybarPaddleCoef,"flybarPaddleCoef");
        flybarWeightCoef = pr.getParamNum (flybarWeightCoef,"flybarWeightCoef");

        bladeFlapCoef = pr.getParamNum (bladeFlapCoef,"bladeFlapCoef");
        bladeFlapDegree = pr.getParamNum (bladeFlapDegree,"bladeFlapDegree");

        if (debug == 1) Debug.Log (("PhysicsMainRotor: Init: "+name));
    }

    /// <summary>
    /// A part matches only when both its name and its type agree; if several match, the last one in
    /// the array wins.
    /// </summary>
    override public void findControllingPart (ControlDataInterface[] parts) {
        base.findControllingPart (parts);
        if (debug == 1) Debug.Log (("PhysicsMainRotor: findControllingPart:  looks for "+inputAileName+" "+inputAileType+" and "+inputElevName+" "+inputElevType));

        if (parts == null) return;
        for (int i = 0 ; i < parts.Length; i++) { 
            if ((parts[i].name == inputAileName)&&(parts[i].type == inputAileType)) { 
                controllingPartAile = parts[i];
                if (debug == 1) Debug.Log (("main rotor aile control found: tr name="+name+" inputAileName="+inputAileName+" inputAileType="+inputAileType));
            }
            if ((parts[i].name == inputElevName)&&(parts[i].type == inputElevType)) { 
                controllingPartElev = parts[i];
                if (debug == 1) Debug.Log (("main rotor elev control found: tr name="+name+" inputElevName="+inputElevName+" inputElevType="+inputElevType));
            }
        }

    }

    /// <summary>
    /// Per tick, the method reads the controls, updates the visual tilt and the flybar, derives the
    /// cyclic and drag values, and applies the force couples. fdt is set here after
    /// base.FixedUpdate, before calcMainRotorTilt reads it.
    /// </summary>
    void FixedUpdate () {
        base.FixedUpdate();

        fdt = Time.fixedDeltaTime;

        if (controllingPartAile!=null) {
            // Aileron input is inverted when read; elevator input is taken as is.
            ailControl = - controllingPartAile.getControlData(inputAileChanel);
        }
        if (controllingPartElev!=null) {
            elevControl = controllingPartElev.getControlData(inputElevChanel);
        }

        if (debug == 2) { 
            string sa = string.Empty;
            string se = string.Empty;
            if (controllingPartAile !=  null) { 
                sa = "Found:"; 
            }
            else { 
                sa = "Not Found:"; 
            }
            if (controllingPartElev !=  null) { 
                se = "Found:"; 
            }
            else { 
                se = "Not Found:"; 
            }

            Debug.Log ("MainRotor "+name+" ailControl="+ailControl+" elevControl="+elevControl+" Aileron: "+sa+" "+inputAileName+" "+inputAileType+" Elevator: "+se+" "+inputElevName+" "+inputElevType);
        }

        /*  calculate rotor tilting because of flexing to cyclic control */
        mainRotorTilt = calcMainRotorTilt ();

        /* calculate fly bar tilt and direction */

        float oneDeg = 0.017453292f; /* 1 degree in radians.*/

        // Converts the body's angular velocity into this rotor's local axes and multiplies it by
        // fdt, giving the rotation during this tick that the flybar accumulates.
        Vector3 bodyTurn = transform.InverseTransformDirection (mctx.body.angularVelocity);
        bodyTurn = bodyTurn * fdt;

        // Full stick of 1 with a paddle coefficient of 1 feeds 10 degrees (about 0.1745 rad) of
        // swash into the flybar, and the lag delay is 0.15 times the weight coefficient.
        float coef1 = this.flybarPaddleCoef*10f*oneDeg;  // coefficient to power of paddle (weight effect to control of the rotor)
        pFlyBar.updateV3 (fdt, bodyTurn , ailControl*coef1 , elevControl*coef1, this.flybarWeightCoef*0.15f);  // "0.15f"  - coeff of inertial delay of fly bar compared to main rotor control

        // The normalized flybar angles (-1 to 1) are scaled by twice the Hiller coefficient,
        // giving -1 to 1 at the default of 0.5. The z angle damps the elevator and the x angle
        // damps the aileron.
        float flyBarCoef = pFlyBar.getZAngle()*this.flybarHillerCoef*2;
        float flyBarAelCoef = pFlyBar.getXAngle()*this.flybarHillerCoef*2;
        if (debug == 2) { 
            Debug.Log (" ailControl="+ailControl*1000f+" elevControl="+elevControl*1000f);
        }


        // The absolute value makes cyclic authority follow rotor speed whichever way the rotor
        // turns.
        float absPropRPM = Mathf.Abs (propRPM);

        // apply cyclic because of control response (and because of rotor flexing)
        float elevForce = this.cyclicForceCoef*0.3f*(elevControl-flyBarCoef)* absPropRPM/this.propMaxRPM;
        // Stick input minus flybar feedback, scaled by the fraction of maximum RPM. Example:
        // coefficient 1, elevator 0.5, flybar term 0.2 and half RPM give 0.3 × 0.3 × 0.5 = 0.045.
        float ailForce = this.cyclicForceCoef*0.3f*(ailControl-flyBarAelCoef)* absPropRPM/this.propMaxRPM;

        // calculate drag coefficient
        cyclicDragForce = Mathf.Abs(elevControl * absPropRPM/this.propMaxRPM) + Mathf.Abs(ailControl * absPropRPM/this.propMaxRPM);
        // Sums the absolute RPM-scaled controls, caps them at 1, then halves the result and
        // multiplies by cyclicDragCoef. Example: 0.6 and 0.6 at full RPM give 1.2, capped to 1,
        // giving 0.5.
        if (cyclicDragForce>1) {
            cyclicDragForce = 1;
        }
        cyclicDragForce = 0.5f*cyclicDragForce*this.cyclicDragCoef;


        if (debug == 2) { 
            Debug.Log ("aelForce="+ailForce*1000f+" elevForce="+elevForce*1000f);
        }
        applyCyclicForces (elevForce, ailForce);

    }

    /// <summary>
    /// Uses the drag from the most recent FixedUpdate: a drag of 0.5 turns a torque of 2 into 3.
    /// </summary>
    public float adjustPropTorque (float t) {
        return t * (1+cyclicDragForce);
    }


    /*   Emulation of main rotor rotation and direction with simplified flybar model    */


    Vector3 calcMainRotorTilt () {
        // Pitch divided by 130 and multiplied by the coning coefficient; for example, 13 degrees
        // with coefficient 1 gives 0.1.
        rotFlexCoef = this.relativePropPitchDegree/130*this.visualRotorConningCoef;

        // Body rotation during this tick, taken without conversion to local axes, unlike the
        // flybar input in FixedUpdate.
        rotXOld = mctx.body.angularVelocity.x*this.fdt;
        rotZOld = mctx.body.angularVelocity.z*this.fdt;


        // Advances by revolutions per second times fdt times 2π: 1200 RPM at 0.02 s adds 0.4 turn,
        // about 2.513 rad. Negative RPM is wrapped back up by adding 2π.
        mainRotorStep = mainRotorStep + ((propRPM/60)*this.fdt)*2*Mathf.PI;
        if ( mainRotorStep > 2.0f*Mathf.PI) { 
            mainRotorStep = mainRotorStep - (2*Mathf.PI);
        }
        if ( mainRotorStep < 0) { 
            mainRotorStep = mainRotorStep + 2*Mathf.PI;
        }

        float BXC = 0;
        float BZC = 0;
        float step = mainRotorStep;
        // The phase used below comes from getPropPosition; mainRotorStep is kept as separate
        // state.
        step = getPropPosition ();
        BXC = rotXOld * 0.8f; // visual rotated angle coefficient  (0..1)
        BZC = rotZOld * 0.8f; // visual rotated angle coefficient  (0..1)
        // calculating control vector (its direction is considered impacting to backward direction of rotors x axis)
        float angle = 0f;
        // asin gives -π/2 to π/2, and for negative BZC the angle is mirrored into the other
        // half-plane as -π - angle. For example, BXC 0 and BZC -1 give -π.
        float h = (float)System.Math.Sqrt (BXC*BXC + BZC*BZC);
        angle =0;
        // Skips asin when the magnitude is near zero, which avoids dividing by zero and leaves
        // angle at 0.
        if (h> 1*0.0001f) { 
            angle = (float)System.Math.Asin ((BXC/h));
        }
        if (BZC < 0) {
            angle = -Mathf.PI/2 - (angle + Mathf.PI/2);
        }

        angle = angle + Mathf.PI + step;


        Vector3 vectTilt = new Vector3 (BXC, step, BZC);

        // The tilt magnitude is 5h times the visual coefficient, and its direction turns with the
        // rotor phase added to the angle.
        vectTilt.x = h*5*(float)System.Math.Sin (angle)*this.visualRotorDiskTiltCoef;
        vectTilt.y = step;
        vectTilt.z = h*5*(float)System.Math.Cos (angle)*this.visualRotorDiskTiltCoef;

        // Assigns the property itself; FixedUpdate then stores the same value again from the
        // return.
        mainRotorTilt = vectTilt;

        return vectTilt;

    }


    /*
     * applying additional forces to imitate rotor control and fly bar forces
     */

    public void applyCyclicForces ( float elevForce, float aelForce) {
        // Applies two opposite vertical forces one local unit either side of the hub, which gives
        // pure torque with no net lift. The elevator pair sits on the x axis and the aileron pair
        // on the z axis. Example: elevForce 0.045 pushes up at +x and down at -x, giving a torque
        // of 0.09.
        Vector3 force = new Vector3();
        Vector3 force1 = new Vector3();
        Vector3 force2 = new Vector3();
        Vector3 v1 = new Vector3();
        Vector3 v2 = new Vector3();
        Vector3 v3 = new Vector3();
        v1 = new Vector3(1, 0, 0);
        force = new Vector3(0, elevForce, 0);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(force), this.transform.TransformPoint(v1));
        v2 = new Vector3(-1, 0, 0);
        force1 = new Vector3(0, -elevForce, 0);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(force1), this.transform.TransformPoint(v2));
        v3 = new Vector3(0, 0, 0);
        // A sideways force at the hub scaled by rotorFlexCoef; unlike the couples, it moves the
        // body, and it is zero at the default coefficient of 0.
        force2 = new Vector3(-elevForce*rotorFlexCoef, 0, 0); 
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(force2), this.transform.TransformPoint(v3));
        v1 = new Vector3(0, 0, 1);
        force = new Vector3(0, -aelForce, 0);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(force), this.transform.TransformPoint(v1));
        v2 = new Vector3(0, 0, -1);
        force1 = new Vector3(0, aelForce, 0);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(force1), this.transform.TransformPoint(v2));
        v3 = new Vector3(0, 0, 0);
        // The aileron flex force acts along +z, with the opposite sign convention to the elevator
        // flex force along -x.
        force2 = new Vector3(0, 0, aelForce*rotorFlexCoef);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(force2), this.transform.TransformPoint(v3));
    }

}
