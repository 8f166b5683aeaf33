/*
 * Pulses the group's alpha between 0 and 1 about every 1.26 seconds.
 */
using UnityEngine;

public class Hint : MonoBehaviour
{
    public CanvasGroup group;

    private void Update()
    {
        group.alpha = Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 2.5f));
    }
}
