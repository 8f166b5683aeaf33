/*
 * Base popup whose Show activates or deactivates its GameObject; subclasses extend it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupBase : MonoBehaviour {
	public virtual void Show(bool value)
	{
		gameObject.SetActive(value);
	}
}
