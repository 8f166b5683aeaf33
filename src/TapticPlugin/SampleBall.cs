using UnityEngine;

namespace TapticPlugin
{
	/// <summary>
	/// Sample ball.
	/// </summary>
	[RequireComponent(typeof(Rigidbody), typeof(AudioSource))]
	public class SampleBall : MonoBehaviour 
	{
		/// <summary>
		/// The se.
		/// </summary>
		public AudioClip se = null;

		/// <summary>
		/// The start position.
		/// </summary>
		private Vector3 startPosition;

		/// <summary>
		/// The audio source.
		/// </summary>
		private AudioSource audioSource;

		/// <summary>
		/// Raises the enable event.
		/// </summary>
		private void OnEnable()
		{
			// The start position is captured again on every enable, so Retey returns the ball to
			// where it was last enabled.
			startPosition = transform.position;
			audioSource = GetComponent<AudioSource>();
		}

		/// <summary>
		/// Raises the collision enter event.
		/// </summary>
		/// <param name="collision">Collision.</param>
		private void OnCollisionEnter(Collision collision)
		{
			// Impact speed sets both the clip's volume scale and the haptic strength.
			var v = collision.relativeVelocity.magnitude;

			audioSource.PlayOneShot(se, v);

			Debug.LogFormat("hit :{0}", v);

			ImpactFeedback feedBack;

			//Choose feedback for making
			if (v < 2f)
			{
				// Under 2 is Light, 2 up to 5 is Medium, 5 and above is Heavy.
				feedBack = ImpactFeedback.Light;
			}
			else if (v < 5f)
			{
				feedBack = ImpactFeedback.Medium;
			}
			else
			{
				feedBack = ImpactFeedback.Heavy;
			}

			//Make Haptic-Feedback
			TapticManager.Impact(feedBack);
		}

		/// <summary>
		/// Retey this instance.
		/// </summary>
		public void Retey()
		{
			// Only the position is reset. The Rigidbody's velocity is kept.
			transform.position = startPosition;
		}
	}
}
