 /*
  * Shares text, optionally with a screenshot, through an Android ACTION_SEND chooser built with
  * JNI calls. The screenshot path deletes any stale file, waits on ScreenshotSharer to supply the
  * final path, appends the hash tags and then calls Share; the text path adds the store link built
  * in Start. Each share is counted through LogManager before the intent launches.
  */
 using UnityEngine;
 using System.IO;
 using System.Collections;
 using System.Collections.Generic;
 
 public class NativeShare : MonoBehaviour
 {
	string APPSTORE_URL = string.Empty;
	string PLAYSTORE_URL = string.Empty;
	string HASH_TAGS = "#fillupwater#wellevex";
	public string ScreenshotName = "screenshot.png";
	void Start () {
		// The store link is only filled here, so a text share before Start runs carries an empty
		// link.
		PLAYSTORE_URL = "http://play.google.com/store/apps/details?id="+Application.identifier;
	}
 
	public void ShareScreenshotWithText(string text)
	{
		string imagePath = Application.persistentDataPath + "/" + ScreenshotName;
		if(File.Exists(imagePath))
		{
			File.Delete(imagePath);
		}
		// Fire-and-forget form; CoroutineShareScreenshotWithText does the same work but lets the
		// caller yield until the share has started.
		StartCoroutine(newDelayedShare(imagePath, text));
	}

	public IEnumerator CoroutineShareScreenshotWithText(string text)
	{
		string screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;
		if(File.Exists(screenShotPath))
		{
			File.Delete(screenShotPath);
		}
		yield return newDelayedShare(screenShotPath, text);
	}
	
	IEnumerator newDelayedShare(string screenshot_path, string text)
	{
		// The callback replaces the path with the one ScreenshotSharer reports, and an empty
		// result cancels the share.
		yield return ScreenshotSharer.RequestNewShareBanner(
			screenshot_path,
			r=>{
				screenshot_path = r;
			}
		);
		if(screenshot_path.Length <= 0)
			yield break;
		text += "\n" + HASH_TAGS;
        Share(text, screenshot_path, "", Application.productName);
	}
 
	public void ShareTextOnly(string text)
	{
		string url = PLAYSTORE_URL;
		Share(text+"\nLink: "+url+"\n"+HASH_TAGS,string.Empty,url,Application.productName);
	}
 
	void Share(string shareText, string imagePath, string url, string subject)
	{
		LogManager.NumClickShare ();
		Debug.Log ("Share => shareText: "+shareText+" -- imagePath: "+imagePath+" -- url: "+url+" -- subject: "+subject);
		// create intent (android widget)
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
	 
		// set property
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
	 
		// set image (a text-only share has none)
		if (imagePath.Length > 0) {
			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		}
	 
		// set share intent type
		intentObject.Call<AndroidJavaObject>("setType", imagePath.Length > 0 ? "image/png" : "text/plain");
	 
		// set text to share via intent (shareText)
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
	 
		// get UnityActivity
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
	 
		// start activity with intent
		AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
		currentActivity.Call("startActivity", chooser);
	}
 }
