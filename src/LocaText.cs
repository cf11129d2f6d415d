/*
 * On awake, fills the sibling Text with the localized string for the id, logging an error when no
 * Text exists, then disables itself.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class LocaText: MonoBehaviour {

	public string id;                   // The loca id
	
    void Awake() {
        Text localString = GetComponent<Text>();

        if (localString != null) {
            localString.text = LocaManager.GetString(id);
        } else {
            Debug.LogError("LocaText " + this.id + " no Text-Component found!");
        }

        this.enabled = false;
    }
}
