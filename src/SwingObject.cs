/*
 * Moves the object around its starting local position by sin(t × speed × applyPercent) ×
 * amplitude, where t ignores Time.timeScale; a speed of zero or less holds it still.
 */
using UnityEngine;

public class SwingObject : MonoBehaviour {
    public Vector3 amplitude;
    public float speed;
    private Vector3 oldPos;
    [Range(0, 1)]
    public float applyPercent = 1;

    void Start() {
        oldPos = transform.localPosition;
    }

    void Update() {
        Vector3 pos = oldPos;
        if (speed > 0) {
            pos += Mathf.Sin(Time.realtimeSinceStartup * speed * applyPercent) * amplitude;
        }
        transform.localPosition = pos;
    }
}
