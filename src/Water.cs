/*
 * Simulates ripples on a row of surface points. Awake gathers the WaterDetector children in
 * transform order and records each one's local y as its rest height. Splash sets the velocity of
 * the point closest in world x, and each fixed step moves every point under a damped spring, then
 * hands a share of each height difference to both neighbours. SetConstant replaces the three
 * coefficients at any time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The liquid surface: a row of spring nodes, its WaterDetector children. A splash pushes the node
/// nearest x; each fixed step pulls every node back to rest, damps it and spreads part of its
/// height to its neighbours.
/// </summary>
public class Water : MonoBehaviour
{
    private float springConstant = 0.02f;
    private float damping = 0.04f;
    private float spread = 0.05f;

    private List<Transform> nodes;
    private float[] restY;
    private float[] heights;
    private float[] velocities;

    void Awake()
    {
        nodes = new List<Transform>();
        foreach (Transform child in transform) {
            if (child.GetComponent<WaterDetector>() != null) {
                nodes.Add(child);
            }
        }
        restY = new float[nodes.Count];
        heights = new float[nodes.Count];
        velocities = new float[nodes.Count];
        for (int i = 0; i < nodes.Count; i++) {
            restY[i] = nodes[i].localPosition.y;
        }
    }

    public void SetConstant(float springConstant, float damping, float spread)
    {
        this.springConstant = springConstant;
        this.damping = damping;
        this.spread = spread;
    }

    public void Splash(float x, float velocity)
    {
        int nearest = -1;
        for (int i = 0; i < nodes.Count; i++) {
            // On a tie the earlier node wins. With no nodes, nearest stays -1 and the splash is
            // dropped.
            if (nearest < 0 || Mathf.Abs(nodes[i].position.x - x) < Mathf.Abs(nodes[nearest].position.x - x)) {
                nearest = i;
            }
        }
        if (nearest >= 0) {
            velocities[nearest] = velocity;
        }
    }

    void FixedUpdate()
    {
        int n = nodes.Count;
        for (int i = 0; i < n; i++) {
            // Example: a height of 1 with velocity 0 gives force 0.02, so velocity becomes -0.02
            // and height 0.98 before spreading.
            float force = springConstant * heights[i] + velocities[i] * damping;
            velocities[i] -= force;
            heights[i] += velocities[i];
        }
        // Neighbour shares are collected first and added after the loop, so every difference is
        // taken from this step's heights and not from ones already shifted.
        float[] deltas = new float[n];
        for (int i = 0; i < n; i++) {
            if (i > 0) {
                float d = spread * (heights[i] - heights[i - 1]);
                velocities[i - 1] += d;
                deltas[i - 1] += d;
            }
            if (i < n - 1) {
                float d = spread * (heights[i] - heights[i + 1]);
                velocities[i + 1] += d;
                deltas[i + 1] += d;
            }
        }
        for (int i = 0; i < n; i++) {
            heights[i] += deltas[i];
            Vector3 p = nodes[i].localPosition;
            p.y = restY[i] + heights[i];
            nodes[i].localPosition = p;
        }
    }
}
