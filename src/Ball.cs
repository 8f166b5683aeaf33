/*
 * A pooled ball: Init gives it a small random offset and size, activates it and sets restTime to
 * 4, and particle hits push it upward.
 */
using UnityEngine;

public class Ball : MonoBehaviour {

    public float restTime;

    void OnParticleCollision(GameObject other)
    {
        var v = new Vector3(Random.Range(-1f, 1f), Random.Range(10f, 20f), 0);
        GetComponent<Rigidbody2D>().AddForce(v.normalized * 10f);
    }
    public void Init()
    {
        transform.localPosition = Vector3.right * Random.Range(-0.1f, 0.1f);
        transform.localScale = Vector3.one * Random.Range(0.1f, 0.25f);
        gameObject.SetActive(true);

        restTime = 4f;
    }
}
