/*
 * Each frame, activates or deactivates every listed UIVisible entry depending on whether it lies
 * within the scroll panel's current visible range. SetActive is called only when the state must
 * change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListVisibilityManager : MonoBehaviour {

	public RectTransform canvasRect;
	public RectTransform scrollPanel;
	public RectTransform UnusedButtonContainer;

	[SerializeField]
	private UIVisible[] childList;

	

	private void Update() {
		
		float newY =  scrollPanel.anchoredPosition.y;
		
		for (int i = 0; i < childList.Length; i++) {
			UIVisible UIChild = childList[i];
			
			if (UIChild.IsVisibleInScrollRect(newY)) {
				
				if (!UIChild.gameObject.activeSelf) {
					UIChild.gameObject.SetActive(true);
				}
			} else {
				if (UIChild.gameObject.activeSelf) {
					UIChild.gameObject.SetActive(false);
				}
			}
		}

	}
	
}
