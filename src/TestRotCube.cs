using UnityEngine;

public class TestRotCube : MonoBehaviour 
{
	private float rotSpeed=90f;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.Rotate(Vector3.up*Time.deltaTime*rotSpeed);
	}
}
