/*
 * Fills one friend row, from a profile or from a bare name, and shows the control that fits the
 * friendship state. WaitApproval shows the accept button, Requested shows a waiting note, Approved
 * shows the duel button, and other states show none of them. An Invalid state destroys the row
 * instead. The button handlers pass the row itself to whichever callback the list assigned, and
 * skip callbacks that are unassigned.
 */
using UnityEngine;
using UnityEngine.UI;


public class MultiplayerFriend : MonoBehaviour {
	public Text FriendName;
	public ProfileImageSelector ProfileImageMgr;
	public Text WinLossHeader;
	public Text WinLossRatio;

	public delegate void OnFriendClickCallback (MultiplayerFriend mp);
	public OnFriendClickCallback onDuelFriend;
	public OnFriendClickCallback onRemoveFriend;
	public OnFriendClickCallback onAcceptFriend;		
	public MultiplayerGameStatus.FriendState friendState;
	public int wins;
	public int losses;
	public string WinLossLocaId;
	
	public Button AcceptFriendShipButton;
	public Button DuelFriendButton;
	public Text WaitingForAcceptText;
	
	public ProfileData PData {get; private set; }



	/// <summary>
	/// pData must be non-null. It is kept as PData so callbacks can reach the profile, and its Icon
	/// picks the image.
	/// </summary>
	public void Init(ProfileData pData, MultiplayerGameStatus.FriendState fState, int wins, int losses)	{
		if (MultiplayerGameStatus.FriendState.Invalid == fState) {
			Debug.LogError("Received invalid friend, deleting");
			// Destroy only takes effect at the end of the frame, so the return is what stops the
			// row from being filled meanwhile.
			Destroy(gameObject);
			return;
		}
		PData = pData;
		friendState = fState;
		FriendName.text = pData.UserName;
		WinLossHeader.text = string.Format("{0}", LocaManager.GetString(WinLossLocaId));
		WinLossRatio.text = string.Format("{0} - {1}", wins, losses);
		WinLossHeader.gameObject.SetActive(true);
		WinLossRatio.gameObject.SetActive(true);
		ProfileImageMgr.SetImage(PData.Icon);
		AcceptFriendShipButton.gameObject.SetActive(fState == MultiplayerGameStatus.FriendState.WaitApproval);
		WaitingForAcceptText.gameObject.SetActive(fState == MultiplayerGameStatus.FriendState.Requested);
		DuelFriendButton.gameObject.SetActive(fState == MultiplayerGameStatus.FriendState.Approved);
	}

	/// <summary>
	/// Name-only form: PData, the win/loss texts and the image keep whatever they held before.
	/// </summary>
	public void Init(string name, MultiplayerGameStatus.FriendState fState)	{
		if (MultiplayerGameStatus.FriendState.Invalid == fState) {
			Debug.LogError("Received invalid friend, deleting");
			Destroy(gameObject);
			return;
		}
		FriendName.text = name;
		friendState = fState;
		AcceptFriendShipButton.gameObject.SetActive(fState == MultiplayerGameStatus.FriendState.WaitApproval);
		WaitingForAcceptText.gameObject.SetActive(fState == MultiplayerGameStatus.FriendState.Requested);
		DuelFriendButton.gameObject.SetActive(fState == MultiplayerGameStatus.FriendState.Approved);
	}
	
	public void OnAcceptFriendShip() {
		if (onAcceptFriend != null) {
			onAcceptFriend(this);			
		}
	}
	
	public void OnDuelFriend() {
		if (onDuelFriend != null) {
			onDuelFriend(this);			
		}
	}
	
	public void OnRemoveFriend () {
		if(onRemoveFriend != null) {
			onRemoveFriend(this);	
		}
	}
}
