/*
 * Marks the linked FillWater as filling whenever a particle collides with this object.
 */
using UnityEngine;

public class LiquidFlow : MonoBehaviour {
	public FillWater fillWater;

	void OnParticleCollision(GameObject other)
	{
		fillWater.isFilling = true;
	}
}
