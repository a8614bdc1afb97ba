/*
 * On start, sets the renderer's material shader to FX/Water when renderer and material exist.
 */
using UnityEngine;

public class WaterRendererFix : MonoBehaviour
{
	void Start ()
        {
                if (gameObject.renderer != null && gameObject.renderer.material != null)
                        gameObject.renderer.material.shader = Shader.Find("FX/Water");
        }

	void Update ()
	{
	}
}
