/*
 * Scrolls the raw image's texture sideways by 0.35 UV per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaroLoop : MonoBehaviour
{
    public RawImage caro;

    void Update()
    {
        var r = caro.uvRect;
        r.x += 0.35f * Time.deltaTime;
        caro.uvRect = r;
    }
}
