using UnityEngine;

/// <summary>
/// The always-visible UI. Screens show or hide its return button; the scene wires the button's click
/// to OnReturnClicked.
/// </summary>
public class ConstantUIManager : MonoBehaviour
{
	public GameObject ReturnButton;

	static ConstantUIManager instance;
	// Kept for a screen shown before this manager wakes.
	static bool returnButtonVisible = true;

	void Awake()
	{
		instance = this;
		ReturnButton.SetActive(returnButtonVisible);
	}

	public static void SetReturnButton(bool visible)
	{
		returnButtonVisible = visible;
		if (instance != null)
			instance.ReturnButton.SetActive(visible);
	}

	public void OnReturnClicked()
	{
		Game.instance.Return();
	}
}
