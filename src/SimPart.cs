/*
 * Base type for simulated parts. It keeps a name and type as its identity, reads its input link
 * and debug flag from a ParamsRecord in Start, and links itself to a controlling part by matching
 * that link against a list of parts. Subclasses override getControlData and the per-frame hooks;
 * the defaults here report zero channels and zero data. Start needs pr assigned first, and
 * findControllingPart should run after Start so that the configured inputName and inputType are
 * the ones matched.
 */
using UnityEngine;
using System;

public class SimPart : ControlDataInterface{


	private string name_ = string.Empty;
	private string type_ = string.Empty;
	private string inputName_ = string.Empty; //name of a part that controls this part.
	private string inputType_ = string.Empty;

	private ParamsRecord pr_;
	private ModelControl mctx_;

  	private  float debug_=0;

	private SimPart controllingPart_;


	public SimPart(){
		name_ = "generic_name";
		type_ = "generic_type";
		
	}

	public SimPart(string t,string n){
		name_ = n;
		type_ = t;
	}

	public string name{
		get {return name_;}
		set {name_=value;}
	}

	public string type{
		get {return type_;}
		set {type_=value;}
	}
	
	public ParamsRecord pr{
		get {return pr_;}
		set {pr_=value;}
	}
	
	public ModelControl mctx {
		get {return mctx_;}
		set {mctx_=value;}
	}
	
	public float debug {
		get {return debug_;}
		set {debug_=value;}
	}


	public string inputName {
		get {return inputName_;}
		set {inputName_=value;}
	}
	
	public string inputType{
		get {return inputType_;}
		set {inputType_=value;}
	}

	public SimPart controllingPart {
		get {return controllingPart_;}
		set {controllingPart_=value;}
	}

	public virtual float getNumberOfChannels(){
		return 0f;
	}
	
	public virtual float getControlData(float channel){
		return 0f;
	}

	
	/// <summary>
	/// Scans every part without stopping at a hit, so when several parts share the same name and
	/// type, the last one wins. A matching entry that is not a SimPart makes the cast throw, and
	/// any earlier link stays in place when nothing matches.
	/// </summary>
	public virtual void findControllingPart(ControlDataInterface[] parts){
		if (debug == 1f){
			MonoBehaviour.print("SimPart: findControllingPart:  name="+name + " inputName,Type=" + inputName_ + " "+ inputType_);
		}
		if (parts == null) return ;
		for (int i =0; i< parts.Length; i++ ) {
			if (parts[i].name ==  inputName_) { 
				if(parts[i].type == inputType_) 
				{ 
					controllingPart_ = (SimPart)parts[i];
					if (debug == 1f){
						MonoBehaviour.print("SimPart: findControllingPart: FOUND! name="+name +" "+ type+" cpart name,type="+ parts[i].name +" "+ parts[i].type);
					}
				}
			}
		}
	}


	public virtual void  Awake (){
	}
	
	public virtual void Start (){
		inputName_ =     pr.getParamVal(inputName_,  "inputName");
		inputType_ =     pr.getParamVal(inputType_,  "inputType");
		debug=   pr.getParamNum(debug,  "debug");
	}
	
	public virtual void  Update (float dt){
	}
	
	public virtual void  FixedUpdate (float fdt){
	}
	
	public virtual void Close (){
	}


}
