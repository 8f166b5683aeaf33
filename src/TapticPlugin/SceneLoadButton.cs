using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace TapticPlugin
{	
	/// <summary>
	/// Scene load button
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class SceneLoadButton : MonoBehaviour 
	{
		/// <summary>
		/// Scene name.
		/// </summary>
		public string sceneName;

		/// <summary>
		/// Raises the enable event.
		/// </summary>
		private void OnEnable()
		{
			var button = GetComponent<Button>();
			// Paired with the removal in OnDisable, so re-enabling does not stack a second
			// handler.
			button.onClick.AddListener(LoadScene);
		}

		/// <summary>
		/// Raises the disable event.
		/// </summary>
		private void OnDisable()
		{
			var button = GetComponent<Button>();
			button.onClick.RemoveListener(LoadScene);
		}

		/// <summary>
		/// Loads the scene.
		/// </summary>
		private void LoadScene()
		{
			// The scene must be listed in the build settings for this name to load.
			SceneManager.LoadScene(sceneName);
		}
	}
}
