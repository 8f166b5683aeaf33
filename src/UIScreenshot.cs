/*
 * Shares the screen or a text through FillWater's native share, with static helpers that look up
 * an instance in the scene and do nothing when none exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIScreenshot : MonoBehaviour
{
    public Canvas canvas;

    public static void TryShareCurrentScreen()
    {
        var uiScreenshot = FindObjectOfType<UIScreenshot>();
        if (uiScreenshot != null) uiScreenshot.ShareCurrentScreen();
    }

    public static void TryShareTextOnly(string text)
    {
        var uiScreenshot = FindObjectOfType<UIScreenshot>();
        if (uiScreenshot != null) uiScreenshot.ShareTextOnly(text);
    }
    
    void Awake()
    {
        canvas.enabled = false;
    }

    public void ShareCurrentScreen()
    {
        StartCoroutine(CoShareCurrentScreen());
    }

    IEnumerator CoShareCurrentScreen()
    {
        // The canvas, hidden since Awake, is shown a frame before sharing starts and hidden again
        // once the share coroutine ends, so its contents are on screen only while sharing.
        canvas.enabled = true;
        yield return true;
        yield return FillWater.instance.nativeShare.CoroutineShareScreenshotWithText(string.Empty);
        canvas.enabled = false;
    }

    public void ShareTextOnly(string text)
    {
        FillWater.instance.nativeShare.ShareTextOnly(text);
    }
}
