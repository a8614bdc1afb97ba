/*
 * Destroys this object after 100 seconds, or once objects named "Sphere(Clone)" have hit it more
 * than 3 times, judged by each collision's first contact.
 */
using UnityEngine;

public class Sphere : MonoBehaviour {

	float time ;
	float hit ;
	float maxTime = 100 ;
	float maxHit = 3 ;
	// Use this for initialization
	void Start () 
	{
		hit = 0 ;
	}
	
	// Update is called once per frame
	void Update () 
	{
		time = time+Time.deltaTime ;
		if (time > maxTime)
		{
			Destroy(gameObject);
		}
		if (hit > maxHit)
		{
			Destroy(gameObject);
		}
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		ContactPoint contact = collision.contacts[0];
		if (contact.otherCollider.name.Equals("Sphere(Clone)"))
		{
			hit = hit+1 ;
		}
	}

}
