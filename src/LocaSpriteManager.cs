using UnityEngine;

/// <summary>
/// Helper class to load sprites in the matching language folder.
/// Just use GetSprite with the desired sprite name and the returned
/// sprite will be from the currently active language folder.
/// Use the folder name scheme from LocaManager.GetLocale,
/// all loca images have to be in the resources folder.
/// </summary>
public class LocaSpriteManager : MonoBehaviour {

	//! Directory from which the sprites get loaded
	public string resourceDir = "loca_images";
	public string locaFallback;
	
	//! Singleton instance
	private static LocaSpriteManager instance;
	
	/// <summary>
	/// The last instance to wake replaces any earlier one; GetSprite needs one to exist.
	/// </summary>
	private void Awake() {
		instance = this;
	}
	
	/// <summary>
	/// Load the specified sprite filename and return the result.
	/// </summary>
	/// <param name="_name">The filename of the sprite</param>
	public static Sprite GetSprite(string _name) {
		// Example: resourceDir loca_images, locale en and name logo give the path
		// loca_images/en/logo.
		string file = instance.resourceDir + "/" + LocaManager.GetLocale() + "/" + _name;
		Sprite s = Resources.Load<Sprite>(file);
		// A missing sprite only logs a warning, so callers get null back.
		if (s == null) {
			Debug.LogWarning("LocaSprite " + file + " not found!");
		}
		return s;
	}

}
