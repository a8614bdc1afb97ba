/*
 * Holds one material's colour and shading values and builds a Unity Material from them on request.
 */
using UnityEngine;

namespace com.evnero.loaders.ac3d{
public class AC3DMaterial
{
	private int index_;
	private string name;
	private Color colour_;
	private Color amb;
	private Color emis;
	private Color spec;
	private float shininess_;
	private float translucency_;

	public AC3DMaterial(int index, string name, Color colour, Color ambient, Color emissive, Color specular, float shininess, float translucency)
	{
		index_ = index;
		this.name = name;
		// Incoming alpha is replaced by translucency, so translucency 0.5 gives alpha 0.5.
		this.colour_ = new Color(colour.r, colour.g, colour.b, translucency);
		// The three-argument Color constructor sets alpha to 1, dropping any passed alpha.
		this.amb = new Color(ambient.r, ambient.g, ambient.b);
		this.emis = new Color(emissive.r, emissive.g, emissive.b);
		this.spec = new Color(specular.r, specular.g, specular.b);
		this.shininess_ = shininess;
		this.translucency_ = translucency;
	}
	
	public Material GetMaterial(){
		// Each call builds a new Material from only the specular colour, shininess and main
		// colour.
		Material mat = new Material(Shader.Find("Specular"));
		mat.SetColor ("_SpecColor", spec);
		mat.SetFloat ("_Shininess", shininess);
		mat.SetColor ("_Color", colour_);
		
		return mat;
	}

	public virtual int index
	{
		get
		{
			return index_;
		}
	}

	virtual public Color colour {
		get {
			return colour_;
		}
		// A new value replaces the alpha that the constructor set from translucency.
		set {
			colour_ = value;
		}
	}
	public virtual Color ambience
	{
		get
		{
			return amb;
		}
	}

	public virtual Color emissive
	{
		get
		{
			return emis;
		}
	}
	public virtual Color specular
	{
		get
		{
			return spec;
		}
	}

	public virtual float shininess
	{
		get
		{
			return shininess_;
		}
	}

	public virtual float translucency
	{
		get
		{
			return translucency_;
		}
	}
}
}
