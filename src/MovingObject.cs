/*
 * Animates a RectTransform's anchored position, rotation and scale from the values captured in
 * Awake, each channel with its own delay, delta, duration and easing. A channel idles while its
 * timer is negative (the delay) or its duration is not positive. Oscillative channels follow a
 * sine wave around the base; non-oscillative position and rotation repeat their step, adding the
 * delta to the base each cycle, while scale stops at base plus delta.
 */
using UnityEngine;

public class MovingObject : MonoBehaviour 
{
	public float positionDelay;
	public Vector3 positionDelta;
	public bool positionOscillative;
	public float positionDuration;
	public EasingFunction.Ease positionEase = EasingFunction.Ease.None;

	public float rotationDelay;
	public Vector3 rotationDelta;
	public bool rotationOscillative;
	public float rotationDuration;
	public EasingFunction.Ease rotationEase = EasingFunction.Ease.None;

	public float scaleDelay;
	public Vector3 scaleDelta;
	public bool scaleOscillative;
	public float scaleDuration;
	public EasingFunction.Ease scaleEase = EasingFunction.Ease.None;

	RectTransform rectTransform;
	Vector3 basePosition;
	Vector3 baseRotation;
	Vector3 baseScale;
	float positionTime;
	float rotationTime;
	float scaleTime;

	void Awake()
	{
		rectTransform = GetComponent<RectTransform> ();
		basePosition = rectTransform.anchoredPosition3D;
		baseRotation = rectTransform.rotation.eulerAngles;
		baseScale = rectTransform.localScale;
	}
	void Start () {
		// Timers start at minus the delay, so each channel waits until its timer climbs back to
		// zero.
		positionTime = -positionDelay;
		rotationTime = -rotationDelay;
		scaleTime = -scaleDelay;
	}
	
	void Update () {
		// Position
		positionTime += Time.deltaTime;
		float percent;
		if (positionDuration > 0 && positionTime >= 0) {
			if (positionOscillative) {
				// Oscillation ignores the timer once the delay is over: the phase is real time
				// since startup multiplied by positionDuration, so percent swings between -1 and
				// 1.
				percent = Mathf.Sin (Time.realtimeSinceStartup * positionDuration);
				if (positionEase != EasingFunction.Ease.None) {
					// Easing is applied to the magnitude and the sign restored, keeping the curve
					// symmetric about the base.
					if (percent > 0) {
						percent = EasingFunction.GetEasingFunction (positionEase) (0f, 1f, percent);
					} else {
						percent = -EasingFunction.GetEasingFunction (positionEase) (0f, 1f, -percent);
					}
				}
				rectTransform.anchoredPosition3D = basePosition + positionDelta * percent;
			} else if (positionTime <= positionDuration) {
				percent = positionTime / positionDuration;
				if (positionEase != EasingFunction.Ease.None) {
					percent = EasingFunction.GetEasingFunction (positionEase) (0f, 1f, percent);
				}
				rectTransform.anchoredPosition3D = basePosition + positionDelta * percent;
			} else {
				// Carries the overshoot into the next cycle as a negative time: with duration 1
				// and time 1.02 the timer becomes -0.02, and the base advances by one delta, so
				// the object keeps stepping onward.
				positionTime = positionDuration - positionTime;
				basePosition += positionDelta;
				rectTransform.anchoredPosition3D = basePosition;
			}
		}

		// Rotation
		rotationTime += Time.deltaTime;
		Quaternion rotation = rectTransform.rotation;
		if (rotationDuration > 0 && rotationTime >= 0) {
			if (rotationOscillative) {
				percent = Mathf.Sin (Time.realtimeSinceStartup * rotationDuration);
				if (rotationEase != EasingFunction.Ease.None) {
					if (percent > 0) {
						percent = EasingFunction.GetEasingFunction (rotationEase) (0f, 1f, percent);
					} else {
						percent = -EasingFunction.GetEasingFunction (rotationEase) (0f, 1f, -percent);
					}
				} 
				rotation.eulerAngles = baseRotation + rotationDelta * percent;
			} else if (rotationTime <= rotationDuration) {
				percent = rotationTime / rotationDuration;
				if (rotationEase != EasingFunction.Ease.None) {
					percent = EasingFunction.GetEasingFunction (rotationEase) (0f, 1f, percent);
				}
				rotation.eulerAngles = baseRotation + rotationDelta * percent;
			} else {
				rotationTime = rotationDuration - rotationTime;
				baseRotation += rotationDelta;
				rotation.eulerAngles = baseRotation;
			}
			rectTransform.rotation = rotation;
		}

		// Scale
		scaleTime += Time.deltaTime;
		if (scaleDuration > 0 && scaleTime >= 0) {
			if (scaleOscillative) {
				percent = Mathf.Sin (Time.realtimeSinceStartup * scaleDuration);
				if (scaleEase != EasingFunction.Ease.None) {
					if (percent > 0) {
						percent = EasingFunction.GetEasingFunction (scaleEase) (0f, 1f, percent);
					} else {
						percent = -EasingFunction.GetEasingFunction (scaleEase) (0f, 1f, -percent);
					}
				}
				rectTransform.localScale = baseScale + scaleDelta * percent;
			} else if (scaleTime <= scaleDuration) {
				percent = scaleTime / scaleDuration;
				if (scaleEase != EasingFunction.Ease.None) {
					percent = EasingFunction.GetEasingFunction (scaleEase) (0f, 1f, percent);
				}
				rectTransform.localScale = baseScale + scaleDelta * percent;
			} else {
				// Unlike position and rotation, scale does not reset its timer, so it holds at
				// base plus delta once the duration passes.
				rectTransform.localScale = baseScale + scaleDelta;
			}
		}
	}
}
