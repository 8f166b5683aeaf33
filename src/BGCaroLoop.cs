using UnityEngine;

public class BGCaroLoop : MonoBehaviour
{
    public RectTransform[] caroBG;

    float minX;

    private void Start()
    {
        // Tiles are assumed to share the width of the first one.
        minX = -caroBG[0].sizeDelta.x;
    }
    void Update() {
        for(int i= caroBG.Length-1;i>=0;i--)
        {
            var go = caroBG[i];
            // Moves at 74 units per second; a tile past one width left jumps to one width right,
            // keeping its overshoot, so this suits two tiles.
            go.anchoredPosition += Vector2.left * Time.deltaTime * 74;
            if (go.anchoredPosition.x <= minX)
                go.anchoredPosition = Vector2.right * (go.sizeDelta.x + go.anchoredPosition.x - minX);
        }
    }
}
