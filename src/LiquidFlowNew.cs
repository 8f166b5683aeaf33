/*
 * Spawns pooled Ball objects, one per Flow call with at most 200 live, and recycles each ball into
 * the pool once it has shrunk to near-zero scale, reusing pooled balls before instantiating new
 * ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class LiquidFlowNew : MonoBehaviour {
	public Ball prefabBall;
	List<Ball> listBall;
	List<Ball> poolBall;

	void Start () {
		listBall = new List<Ball>();
		poolBall = new List<Ball>();
	}

	public void Flow()
	{
		// The loop body runs at most once, so each Flow call adds a single ball, and none once 200
		// are live.
		for (int i=0; i<1 && listBall.Count < 200; ++i) {
			listBall.Add (CreateBall());
		}
	}
	Ball CreateBall()
	{
		Ball obj;
		if (poolBall.Count > 0) {
			obj = poolBall [0];
			poolBall.RemoveAt(0);
		} else {
			obj = Instantiate (prefabBall, transform);
		}
		obj.Init ();
		return obj;
	}

	void Update () {
		// Iterates backwards so RemoveAt does not skip the element that shifts into the freed
		// index.
		for (int i=listBall.Count-1; i>=0; --i) {
			Ball obj = listBall [i];
			if (obj.transform.localScale.x < 0.001f) {
				listBall.RemoveAt(i);
				obj.gameObject.SetActive (false);
				poolBall.Add (obj);
			}
		}
	}
}
