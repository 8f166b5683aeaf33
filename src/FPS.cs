/*
 * Shows the product name, version and frame rate in a label, recomputed from real elapsed time
 * once every 16 frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    // Count frame
    public Text label;
    private int count = 0;
    private float lastTime = 0;

    private void Start()
    {
        Reset();
    }

    void Reset()
    {
        count = 0;
        lastTime = Time.realtimeSinceStartup;
    }

    private void LateUpdate() 
    {
        ++count;
        if(count > 15)
        {
            // For example, sixteen frames over 0.25 s gives 64.
            label.text = Application.productName + " v" + Application.version + "\nFPS: " + Mathf.RoundToInt(count / (Time.realtimeSinceStartup - lastTime));
            Reset();
        }
    }
}
