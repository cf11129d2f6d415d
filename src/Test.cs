/*
 * Sets the AppraterScript app id on start; an on-screen button then shows its popup.
 */
using UnityEngine;

public class Test : MonoBehaviour {	
	
	void Start() {
		
		//Only required for ios
		AppraterScript.SharedController().AppId = "YOUR_APP_ID"; 
	}
	
	void OnGUI() {
		if(GUI.Button(new Rect(10,70,100,60),"ShowPopup")) {
			AppraterScript.ShowRaterPopup();
		}
	}
}
