/*
 * On each left click, spawns a short-lived Brick copy at the cursor with a random width and a mass
 * that follows its scale.
 */
using UnityEngine;

public class Clickspawn : MonoBehaviour
{
	
	public GameObject Brick;

	// Update is called once per frame
	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			GameObject Go = Instantiate(Brick, Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 10)), Brick.transform.rotation);
			Go.transform.Rotate(0, 0, Random.Range(0, 0));
			// Width scale is 0.4 to 0.8 and height 0.24, so mass ranges from 0.48 to 0.96, for
			// example 0.6 × 0.24 × 5 = 0.72.
			Go.transform.localScale = new Vector3(Random.Range(1f, 2f), 0.6f, 1) * 0.4f;
			Go.GetComponent<Rigidbody2D>().mass = Go.transform.localScale.x * Go.transform.localScale.y * 5;

			Destroy(Go, 1.4f);
		}
	}
}
