/*
 * Shows a stack of ball children whose count follows elapsed time, and drives a swing shake of a
 * faucet and a ball. Children are reused by index and deactivated rather than destroyed, and
 * numShowing counts the active ones. SetMaxTime must run before SetEnlapseTime, because maxNumBall
 * is 0 until it does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallContainer : MonoBehaviour
{
    public const float BALL_DELTA_TIME = 0.0325f;

    public GameObject prefabBall;
    public SwingObject faucet;
    public SwingObject ball;

    int maxNumBall;
    int numShowing;
    float maxTime = 3.2f;
    Coroutine shakingCoroutine;
    /// <summary>
    /// Set to 1 after a child is added and 0 after one is removed; it multiplies the shake values,
    /// so a removal drops speed and amplitude to 0 on the next frame.
    /// </summary>
    int isIncreasing = 1;

    public void StopShake()
    {
        if(shakingCoroutine!=null)
        {
            StopCoroutine(shakingCoroutine);
            shakingCoroutine = null;
        }
        faucet.speed = ball.speed = 0;
    }
    public void StartShake(float duration)
    {
        // A running shake is not stopped first; only the newest coroutine is kept for StopShake.
        shakingCoroutine = StartCoroutine(Shaking(duration));
    }
    IEnumerator Shaking(float duration)
    {
        float startTime = Time.realtimeSinceStartup;
        while (startTime + duration > Time.realtimeSinceStartup)
        {
            // p rises from 0 toward 1 over duration in real time, so speed ramps toward 300 and
            // the amplitudes toward 10 and 0.04; the last values stay when time runs out.
            var p = (Time.realtimeSinceStartup - startTime) / duration;
            faucet.speed = ball.speed = isIncreasing * p * 300f;
            faucet.amplitude.x = isIncreasing * p * 10;
            ball.amplitude.x = isIncreasing*  p * 0.04f;
            yield return new WaitForEndOfFrame();
        }
    }
    public GameObject AddChild()
    {
        // Assumes the active children are exactly the first numShowing ones.
        return AddChildAt(numShowing);
    }
    public GameObject AddChildAt(int i)
    {
        GameObject child;
        // Past the existing children a new one is instantiated under this transform, so the pool
        // only grows.
        if (i < transform.childCount)
            child = transform.GetChild(i).gameObject;
        else
            child = Instantiate(prefabBall, transform);
        child.SetActive(true);
        numShowing++;
        isIncreasing = 1;
        return child;
    }
    public void RemoveLastChild()
    {
        RemoveChildAt(numShowing - 1);
    }
    public void RemoveChildAt(int i)
    {
        if (i < transform.childCount)
        {
            var child = transform.GetChild(i).gameObject;
            if (child.activeInHierarchy)
            {
                child.SetActive(false);
                numShowing--;
                isIncreasing = 0;
            }
        }
    }
    public void RemoveAllChildren()
    {
        var n = transform.childCount;
        for (int i = 0; i < n; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        numShowing = 0;
    }
    public int GetChildCount()
    {
        return numShowing;
    }

    public void SetMaxTime(float max)
    {
        maxTime = max;
        // For example, a max of 3.2 gives 3.2 / 0.0325 = 98.46, which rounds to 98 balls.
        maxNumBall = Mathf.RoundToInt(maxTime / BALL_DELTA_TIME);
        Debug.Log("SetMaxTime => maxTime: "+maxTime + " -- maxNumBall: "+maxNumBall);
    }
    public void SetEnlapseTime(float enlapse)
    {
        // weigh from 0-1
        var weigh = enlapse / maxTime;
        if (weigh > 1)
            weigh = 1;
        else if (weigh < 0)
            weigh = 0;

        // calculate num ball
        int numBall = Mathf.RoundToInt(maxNumBall * weigh);

        // update num ball
        float y = 11.5f;
        float s = 0.2f;
        // Rebuilds the stack from scratch on each call, reusing the pooled children.
        RemoveAllChildren();
        for (int i = 0; i< numBall; i++)
        {
            var child = AddChild();
            child.transform.localPosition = Vector3.up * y + Vector3.forward * (0.01f*i);
            child.transform.localScale=Vector3.one * s;

            // The first three gaps are 0.75, 0.25 and 0.125, so balls sit at y 11.5, 10.75, 10.5
            // and 10.375. After that each gap is 0.05 and scale grows by 0.0075, while z rises by
            // 0.01 per index.
            switch(i+1)
            {
                default:
                    y -= 0.05f;
                    s += 0.0075f;
                    break;
                case 1:
                    y -= 0.75f;
                    break;
                case 2:
                    y -= 0.25f;
                    break;
                case 3:
                    y -= 0.125f;
                    break;
            }
        }
    }
}
