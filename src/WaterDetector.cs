/*
 * Turns particle hits into splashes on the parent's Water component at this object's x position.
 */
using UnityEngine;

public class WaterDetector : MonoBehaviour
{
	void OnTriggerEnter2D(Collider2D Hit)
	{
	}

	void OnParticleCollision(GameObject other)
	{
		var Dir = transform.position - other.transform.position;

		transform.parent.GetComponent<Water>().Splash(transform.position.x, Dir.magnitude);

	}
}
