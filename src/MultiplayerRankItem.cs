/*
 * Shows one ranked player's image and name. SetRank sets the image at once and again on the next
 * Update through the pending flag. Init with a negative id shows a placeholder instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerRankItem : MonoBehaviour 
{
	public ProfileImageSelector RankedPlayerImage;
	public Text RankedPlayerName;
	int pImg;
	bool update;

	public int UserId { get; private set; }

	void initImage(int id) {
		pImg = id;
		update = true;
	}

	public void SetRank(string playerName, int playerImg) {
		gameObject.SetActive(true);
		RankedPlayerImage.SetImage(playerImg);
		initImage(playerImg);
		RankedPlayerName.text = playerName;
	}

	public void Init(int userId) {
		UserId = userId;
		if (UserId < 0) {
			RankedPlayerImage.SetImage(-1);
			RankedPlayerName.text = "No player";
		}
	}

	#region unity
	void Update() {
		if (update) {
			update = false;
			RankedPlayerImage.SetImage(pImg);
		}
	}
	#endregion
}
