/*
 * Static helpers shared across the game: tab-separated resource parsing, binary save and load
 * under the persistent data path, coroutines that tween alpha, position, scale and a damped
 * bounce, button click sounds through FillWater's sound manager, and dotted version comparison.
 * Each tween advances by Time.fixedDeltaTime after every WaitForFixedUpdate and then writes its
 * exact end value, so the last frame lands on the target even when the steps overshoot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class MyUtils {
	public static void RemoveAllChildren(Transform transform)
	{
		// Destroys from the last child down; Destroy is deferred to the end of the frame, so
		// childCount stays stable during the loop.
		for (int i=transform.childCount-1; i>=0; --i)
		{
			GameObject.Destroy(transform.GetChild(i).gameObject);
		}
	}
	public static float Round(float x, int n)
	{
		// Rounds to n decimals: Round(3.14159f, 2) scales by 100 to 314.159, rounds to 314 and
		// divides back to 3.14.
		float pow = Mathf.Pow(10.0f, n);
		return Mathf.Round(x * pow) / pow;
	}
	public static List<string[]> ReadFile(string fileName, int startLine = 1)
	{
		TextAsset asset = ResourceManager.Load<TextAsset> (fileName);
		return ReadFile (asset, startLine);
	}
	public static List<string[]> ReadFile(TextAsset asset, int startLine = 1)
	{
		
		List<string[]> data = new List<string[]>();
		string[] lines = asset.text.Split ('\n');
		// Lines before startLine are skipped, so the default of 1 drops a header row; Trim also
		// removes a trailing carriage return, and blank lines are dropped.
		for (int i = startLine; i < lines.Length; i++)
		{
			string line = lines[i].Trim();
			if (line.Length > 0)
			{
				string[] items = line.Split('\t');
				data.Add(items);
			}
		}
		return data;
	}
	public static bool LoadFromFile<T>(ref T obj, string filePath)
	{
		bool res = false;
		// Paths are relative to Application.persistentDataPath; a missing file leaves obj
		// untouched and returns false.
		string url = Application.persistentDataPath + "/" + filePath;
		if (File.Exists (url)) {
			Debug.Log ("LoadFromFile => url : "+url);
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			using FileStream file = File.Open(url, FileMode.Open);
			obj = (T)binaryFormatter.Deserialize(file);
			file.Close();
			res = true;
		} else {
			Debug.Log("File not found : "+filePath);
		}
		return res;
	}
	public static bool SaveToFile<T>(T obj, string filePath)
	{
		bool res = false;
		string url = Application.persistentDataPath + "/" + filePath;
		// Objects whose runtime type is not marked serializable are not written, and the method
		// returns false.
		if (obj.GetType ().IsSerializable) {
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			using FileStream file = File.Open(url, FileMode.Create);
			binaryFormatter.Serialize(file, obj);
			file.Flush();
			file.Close();
			res = true;
			Debug.Log ("SaveToFile => url : "+url);
		}
		return res;
	}

	public static IEnumerator FadeIn(CanvasGroup group, float duration = 0.5f)
	{
		float currentTime = 0f;
		while (currentTime < duration) {
			group.alpha = Mathf.Lerp (0, 1f, currentTime / duration);
			yield return new WaitForFixedUpdate ();
			currentTime += Time.fixedDeltaTime;
		}
		group.alpha = 1;
	}
	public static IEnumerator FadeOut(CanvasGroup group, float duration = 0.5f)
	{
		float currentTime = 0f;
		while (currentTime < duration) {
			group.alpha = Mathf.Lerp (1f, 0, currentTime / duration);
			yield return new WaitForFixedUpdate ();
			currentTime += Time.fixedDeltaTime;
		}
		group.alpha = 0;
	}
	public static IEnumerator FlyTo(RectTransform rectTransform, Vector2 targetPos, float duration = 0.5f
		, EasingFunction.Ease easing = EasingFunction.Ease.None)
	{
		float currentTime = 0f;
		Vector2 oldPos = rectTransform.anchoredPosition;
		float percent = 0;
		EasingFunction.Function func = null;
		while (currentTime < duration) {
			percent = currentTime / duration;
			// A null easing function leaves percent linear.
			func = EasingFunction.GetEasingFunction (easing);
			if (func != null) {
				percent = func(0f, 1.0f, percent);
			}
			rectTransform.anchoredPosition = oldPos + (targetPos - oldPos) * percent;
			yield return new WaitForFixedUpdate ();
			currentTime += Time.fixedDeltaTime;
		}
		rectTransform.anchoredPosition = targetPos;
	}
	public static IEnumerator ZoomTo(RectTransform rectTransform, Vector3 target, float duration = 0.5f)
	{
		float currentTime = 0f;
		Vector3 oldScale = rectTransform.localScale;
		while (currentTime < duration) {
			rectTransform.localScale = Vector3.Lerp (oldScale, target, currentTime / duration);
			yield return new WaitForFixedUpdate ();
			currentTime += Time.fixedDeltaTime;
		}
		rectTransform.localScale = target;
	}
	public static IEnumerator FadeTo(Image image, float target, float duration = 0.5f)
	{
		float currentTime = 0f;
		Color oldColor = image.color;
		float oldAlpha = oldColor.a;
		while (currentTime < duration) {
			oldColor.a = Mathf.Lerp (oldAlpha, target, currentTime / duration);
			image.color = oldColor;
			yield return new WaitForFixedUpdate ();
			currentTime += Time.fixedDeltaTime;
		}
		oldColor.a = target;
		image.color = oldColor;
	}
	public static IEnumerator BounceIn(RectTransform rectTransform, float ampliture, float frequency, float delay = 0f, bool isBounceChildren = false)
	{
		float scale = 1;
		float time = 0;
		float extra = 1;
		// extra starts at 1 so the loop runs through the delay, and ends once the damped wave
		// exp(-t/ampliture)·cos(t·frequency) falls within 0.02, leaving scale near 1 rather than
		// exactly 1.
		while (Mathf.Abs(extra) > 0.02f) {
			if (delay > 0)
			{
				delay-=Time.fixedDeltaTime;
			}
			else
			{
				// At time 0 extra is 1, so the scale starts at 0 and swings around 1 as the cosine
				// decays.
				extra = Mathf.Exp (-time / ampliture) * Mathf.Cos (time * frequency);
				scale = 1 - extra;
				if (isBounceChildren)
				{
					for (int i=0, n=rectTransform.childCount; i<n; ++i)
					{
						rectTransform.GetChild(i).localScale = Vector3.one * scale;
					}
				} else {
					rectTransform.localScale = Vector3.one * scale;
				}
				time += Time.fixedDeltaTime;
			}
			yield return new WaitForFixedUpdate ();
		}
	}

	public static float GetAnimationDurationByName(Animator animator, string animationName)
	{
		float res = 0;
		// Returns the length of the last clip with a matching name, or 0 when none matches.
		for (int i = 0, n = animator.runtimeAnimatorController.animationClips.Length; i < n; ++i) {
			if (animator.runtimeAnimatorController.animationClips [i].name == animationName) {
				res = animator.runtimeAnimatorController.animationClips [i].length;
			}
		}
		return res;
	}

	public static void SetLayerRecursively(GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		for(int i=0, n=gameObject.transform.childCount; i<n; ++i)
			SetLayerRecursively(gameObject.transform.GetChild(i).gameObject, layer);
	}

	public static void AddSoundForButton(Button button, string soundPath = "")
	{
		if (button == null) {
			return;
		}
		if (string.IsNullOrEmpty (soundPath)) {
			// An empty path falls back to the sound manager's default button sound.
			soundPath = FillWater.instance.soundManager.soundButton;
		}
		EventTrigger trigger = button.gameObject.GetComponent<EventTrigger>();
		if ( trigger == null ) {
			trigger = button.gameObject.AddComponent<EventTrigger>();
		}
		// Each call appends another PointerDown entry, so calling it twice on one button plays the
		// sound twice per press.
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener((e) => {
			FillWater.instance.soundManager.PlaySoundFX(soundPath, false, 0.65f);
		});
		trigger.triggers.Add(entry);
	}

	public static void Trace(string s)
	{
	}

	public static int CompareVersion (string v1, string v2)
	{
		string[] v1_str = v1.Split('.');
		string[] v2_str = v2.Split('.');

		int num1 = v1_str.Length;
		int num2 = v2_str.Length;
		// Compares numeric parts pairwise: "1.2.10" against "1.2.9" returns 1 at the third part.
		// When the shared parts are equal the longer string wins, so "1.2" against "1.2.0" returns
		// -1. A non-numeric part makes int.Parse throw.
		for (int i = 0; i < Mathf.Min(num1,num2); ++i)
		{
			int n1 = int.Parse (v1_str[i]);
			int n2 = int.Parse (v2_str[i]);
			if (n1 > n2)
			{
				return 1;
			}
			if (n1 < n2)
			{
				return -1;
			}
		}
		if (num1 > num2)
		{
			return 1;
		}
		if (num1 < num2)
		{
			return -1;
		}
		return 0;
	}

	public static string ParseString(string s)
	{
		// Strips double quotes and turns the two-character sequence backslash-n into a real
		// newline.
		return s.Replace ("\"", string.Empty).Replace ("\\n", "\n");
	}
}
