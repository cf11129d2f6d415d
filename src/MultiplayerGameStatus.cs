/*
 * Drives one row in the multiplayer match list. The row is filled either from a server list item
 * or from a socket MatchData, and it tracks its status, refresh policy and forfeit state.
 * List-item rows can claim a reward: DoMatchReward locks the lists, greys the row and sends the
 * request. DoReward then animates the result and removes every row with the same match id.
 * CloseGame keeps, forfeits or destroys the row according to ManageMode, and play and delete
 * clicks go out through onPlayMatch and onDeleteMatch.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class MultiplayerGameStatus : MonoBehaviour {

	/// <summary>
	/// Order matters: UpdateInfo(MatchData) indexes its sprite and loca id arrays by these values,
	/// so adding or moving members shifts both tables.
	/// </summary>
	public enum OnlineGameStatus {
		WaitEnemyResponse,
		WaitPlayerResponse,
		Won,
		Lost,
		Draw,
		TimeOut,
		Unplayed,
	}
	
	public enum FriendState {
		Invalid,
		Requested,
		WaitApproval,
		Approved,
		Removed,
	}


			
	/// <summary>
	/// Decides CloseGame's handling: KeepOnRefresh rows are never destroyed there, and
	/// DestroyOnRefresh rows are destroyed on a delete.
	/// </summary>
	public enum ListManageMode {
		KeepOnRefresh,
		DestroyOnRefresh,
	}
	
	public enum ListOrder {
		Active,
		Idle,
		Finished,
	}

	/// <summary>
	/// Compared across sibling rows in _UpdateUI to find every row for the same match.
	/// </summary>
	private int MatchID;
	/// <summary>
	/// Dot count for WaitingNotice. IsWaiting blocks reward requests, IsWin picks the reward colour
	/// and sign, and both are set only by the list-item UpdateInfo.
	/// </summary>
	private int WaitingDotCount = 0;
	private bool IsWaiting = false;
	private bool IsWin = false;
		
	public Image UserIcon;
	public Text MyNameText;
	public Text MyTimeText;
	public ProfileImageSelector ImageMgr;
	public GameObject IconBackground;
	public Text MatchResultText;
	public GameObject MatchLostResultIcon;
	public List<GameObject> LevelIndicator;
	
	public string WaitForOpponent;

	public GameObject OpponentInfo;
	public Image OpponentIcon; 
	public Text OpponentNameText; 
	public Text OpponentTimeText;
	public Text resultTimeRecord;
	public Transform ListParent;
	
	public string ForfeitWonLocaId;
	public string WonLocaId;
	public string LostLocaId;
	public string DrawLocaId;
	public string WaitOppLocaId;
	public string WaitPlayerLocaId;
	public string ExpireLocaId;

	public Image[] RoundsStates;
	public Sprite WinSprite;
	public Sprite LostSprite;
	public Sprite DrawSprite;
	public Sprite UnplayedSprite;
	
	public PulseButtonAnimation PulseAnimator;

	public delegate void OnClickCallback (MultiplayerGameStatus mp);
	public OnClickCallback onPlayMatch;
	public OnClickCallback onDeleteMatch;
	
	public OnlineGameStatus CurrentGameStatus { get; private set; }	
	public ListManageMode ManageMode { get; private set; }	
	public ListOrder LOrder { get; private set; }	
	public MatchData GameMatchData { get; private set; }	
	public ProfileData OpponentProfileData { get; private set; } 
	public bool IsGameActive {get; private set; }
	public bool userDeleted = false;
	public bool opponentForfeit = false;
	
	/// <summary>
	/// List-item path: fills names, times and images, then chooses one of three looks from
	/// winnerID. 0 means still waiting for an opponent, the user's own id means a win, and any
	/// other id means a loss.
	/// </summary>
	public void UpdateInfo(MatchListItem MatchListItem) {

		MatchID = MatchListItem.id;

		ImageMgr.SetImage(MatchListItem.myImageID);
		// UserIcon is replaced by the selector's image, which UIVisible later tints.
		UserIcon = ImageMgr.ProfileImage;
		MyNameText.text = Singleton<UserController>.Instance.UserName;
		MyTimeText.text = MatchListItem.myTime.ToString("N2");
		// A time formatted as zero is taken as not played and shown as X instead of a number.
		if(0f.ToString("N2") == MyTimeText.text) {MyTimeText.text = "X";}
		// Image ids index ProfileSprites directly, so they must be in range.
		OpponentIcon.sprite = ImageMgr.ProfileSprites[MatchListItem.opponentImageID];
		OpponentIcon.SetAllDirty();
		OpponentNameText.text = MatchListItem.opponentName;
		OpponentTimeText.text = MatchListItem.opponentTime.ToString("N2");
		if(0f.ToString("N2") == OpponentTimeText.text) {OpponentTimeText.text = "X";}
		PulseAnimator.Pulse(false);
		GetComponent<Button>().interactable = true;
		MatchLostResultIcon.SetActive(false);
		// Every level pip starts hidden; only a win turns on the first level of them.
		for(int i = 0; i < LevelIndicator.Count; i++) {
			LevelIndicator[i].gameObject.SetActive(false);
		}
		
		if(MatchListItem.winnerID != Singleton<UserController>.Instance.UserID) {
			if(MatchListItem.winnerID == 0) {
				// The waiting look shrinks the row to 180, hides the opponent and result, widens
				// the name into the waiting text and starts the dot animation.
				LayoutElement Layout = GetComponent<LayoutElement>();
				Layout.preferredHeight = 180;
				OpponentInfo.SetActive(false);
				UserIcon.gameObject.SetActive(false);
				Image Background = IconBackground.GetComponent<Image>();
				Background.enabled = false;
				MyNameText.text = LocaManager.GetString(WaitForOpponent);
				MyTimeText.gameObject.SetActive(false);
				MatchResultText.gameObject.SetActive(false);
				RectTransform rtr = MyNameText.GetComponent(typeof(RectTransform)) as RectTransform;
				rtr.sizeDelta = new Vector2(700, 70);
				rtr.anchoredPosition = new Vector2(30, -25);
				IconBackground.GetComponent<Image>().color = Color.gray;
				GetComponent<Image>().color = new Color32(255, 255, 225, 140);
				
				StartCoroutine(WaitingNotice(0.5f));
				IsWaiting = true;
			}
			else {
				MatchResultText.text = LocaManager.GetString(LostLocaId);
				MatchLostResultIcon.SetActive(true);
			}	
		}
		else {
			IsWin = true;
			PulseAnimator.Pulse(true);
			MatchResultText.text = LocaManager.GetString(WonLocaId);
			// level must not exceed LevelIndicator.Count.
			for(int i = 0; i < MatchListItem.level; i++) {
				LevelIndicator[i].gameObject.SetActive(true);
			}
		}
		
		// List-item rows are destroyed by CloseGame once deleted or when tryDelete is set.
		ManageMode = MultiplayerGameStatus.ListManageMode.DestroyOnRefresh;
		LOrder = MultiplayerGameStatus.ListOrder.Active;
	}

	/// <summary>
	/// Fills the row from a socket match: the opponent, both players' summed times, one state per
	/// round and the match's status. A finished match is won by the player who won more rounds; a
	/// round time of 1000000 ms or more is a forfeit, and a won match with one is won by forfeit.
	/// </summary>
	public void UpdateInfo(MatchData matchData) {
		GameMatchData = matchData;
		MatchID = matchData.matchId;
		OpponentProfileData = matchData.opponentProfile;
		// Active only if unfinished with hours left; an inactive, unfinished match becomes TimeOut
		// below.
		IsGameActive = !matchData.IsFinished && matchData.hourseLeftBeforeExpire > 0;
		ManageMode = ListManageMode.KeepOnRefresh;

		int myTime = 0, opponentTime = 0, wonRounds = 0;
		opponentForfeit = false;
		// opponentTimes must hold at least as many entries as times. Both sums are in
		// milliseconds.
		for(int i = 0; i < matchData.times.Length; i++) {
			myTime += matchData.times[i];
			opponentTime += matchData.opponentTimes[i];
			opponentForfeit |= matchData.opponentTimes[i] >= 1000000;
		}
		// Sprites in the order of OnlineGameStatus: a round not yet played shows as unplayed.
		Sprite[] roundSprites = { UnplayedSprite, UnplayedSprite, WinSprite, LostSprite, DrawSprite, UnplayedSprite, UnplayedSprite };
		for(int i = 0; i < RoundsStates.Length; i++) {
			OnlineGameStatus round = matchData.GetRoundResult(i);
			RoundsStates[i].sprite = roundSprites[(int)round];
			// Net round score: each win adds one and each loss takes one. Won, Lost, Won, Draw,
			// Unplayed gives 1, a won match.
			wonRounds += round == OnlineGameStatus.Won ? 1 : round == OnlineGameStatus.Lost ? -1 : 0;
		}

		if(matchData.IsFinished) {
			CurrentGameStatus = wonRounds > 0 ? OnlineGameStatus.Won : wonRounds < 0 ? OnlineGameStatus.Lost : OnlineGameStatus.Draw;
		}
		else if(!IsGameActive) {
			CurrentGameStatus = OnlineGameStatus.TimeOut;
		}
		else {
			CurrentGameStatus = matchData.IsPlayerTurn ? OnlineGameStatus.WaitPlayerResponse : OnlineGameStatus.WaitEnemyResponse;
		}
		// The six ids follow the first six statuses. CurrentGameStatus is never Unplayed at this
		// point, so index 6 is not reached.
		string[] statusLocaIds = { WaitOppLocaId, WaitPlayerLocaId, opponentForfeit ? ForfeitWonLocaId : WonLocaId, LostLocaId, DrawLocaId, ExpireLocaId };
		MatchResultText.text = LocaManager.GetString(statusLocaIds[(int)CurrentGameStatus]);
		MatchLostResultIcon.SetActive(CurrentGameStatus == OnlineGameStatus.Lost);
		for(int i = 0; i < LevelIndicator.Count; i++) {
			LevelIndicator[i].SetActive(false);
		}

		OpponentNameText.text = OpponentProfileData.UserName;
		// An invalid profile leaves the icon with whatever sprite it already had.
		if(OpponentProfileData.IsValid) {
			OpponentIcon.sprite = ImageMgr.ProfileSprites[OpponentProfileData.Icon];
		}
		// Sums are shown in seconds, so 12500 plus 8000 ms shows 20.50 in the current culture's
		// format, and a zero sum shows X.
		MyTimeText.text = myTime == 0 ? "X" : (myTime / 1000f).ToString("N2");
		OpponentTimeText.text = opponentTime == 0 ? "X" : (opponentTime / 1000f).ToString("N2");
		PulseAnimator.Pulse(CurrentGameStatus == OnlineGameStatus.WaitPlayerResponse);
	}
	
	/// <summary>
	/// Each run adds one dot, giving text., text.. and text..., and after three dots it resets to
	/// text. The run ends by starting the next one, so the cycle lasts until the row is deactivated
	/// or destroyed. Delay sets only the first wait; later waits are 0.5 s.
	/// </summary>
	IEnumerator WaitingNotice(float Delay) {
		if(3 <= WaitingDotCount) {
			WaitingDotCount = 0;
			MyNameText.text = LocaManager.GetString(WaitForOpponent);
		}
		MyNameText.text += ".";
		WaitingDotCount++;
		yield return new WaitForSeconds(Delay);
		StartCoroutine(WaitingNotice(0.5f));
	}

	/// <summary>
	/// Rows that are still waiting for an opponent have no reward to claim. While the request is
	/// pending, the lists are locked and the row is greyed out. A row filled from a socket match
	/// opens its match screen instead.
	/// </summary>
	public void DoMatchReward() {
		if(GameMatchData != null) { PlayMatch(); return; }
		if(IsWaiting) return;
		// The dispatcher holds this row while the request is out. The list lock is lifted again in
		// _UpdateUI, which runs at the end of DoReward.
		Singleton<PacketDispatcher>.Instance.MultiplayerGameStatus = this;
		Singleton<PacketDispatcher>.Instance.MultiplayerGame.SetListsInteractable(false);
		this.UIVisible(false);
		Singleton<MatchReward>.Instance.Send(MatchID);
		Game.PlaySound(SoundType.button);
	}
	
	public void DoReward(MultiplayerGame MultiplayerGame, float Time) {
		StartCoroutine(_DoReward(MultiplayerGame, Time));
	}

	IEnumerator _DoReward(MultiplayerGame MultiplayerGame, float Time) {
		const float _Duration = 1.5f;
		resultTimeRecord.gameObject.SetActive(true);
		// The decimal point becomes a comma, so 3.5 shows as 3,50.
		string _Time = Time.ToString("N2");
		_Time = _Time.Replace(".", ",");
		if(IsWin) {
			resultTimeRecord.color = Color.green;
			resultTimeRecord.text = "+" + _Time + " " + LocaManager.GetString("REWARD_SEC");
			// Each visible level pip sends the matching reward point from the pip's position to a
			// fixed screen point over 1.5 s. Points must not outnumber LevelIndicator.
			for(int i = 0; i < Singleton<PacketDispatcher>.Instance.MultiplayerGame.Points.Count; i++) {
				GameObject RewardPoint = Singleton<PacketDispatcher>.Instance.MultiplayerGame.Points[i];
				if(LevelIndicator[i].activeSelf) {
					RewardPoint.SetActive(LevelIndicator[i].activeSelf);
					RewardPoint.transform.position = LevelIndicator[i].transform.position;
					ShortcutExtensions.DOMove(RewardPoint.transform, new Vector3(160, 130, 0), _Duration);
				}
			}
		}
		else {
			resultTimeRecord.color = Color.red;
			resultTimeRecord.text = "-" + _Time + " " + LocaManager.GetString("REWARD_SEC");
		}
		// The shake lasts 0.7 s, inside the 1.5 s wait below.
		ShortcutExtensions.DOShakeScale(resultTimeRecord.transform, _Duration - 0.8f, 1.0f, 10, 90.0f);
		
		yield return new WaitForSeconds(_Duration);
		resultTimeRecord.gameObject.SetActive(false);
		_UpdateUI(MultiplayerGame);
	}
	
	/// <summary>
	/// Unlocks the lists, refreshes the game UI and destroys every row under ListParent with this
	/// match id, which can include this row, then hides all reward points.
	/// </summary>
	private void _UpdateUI(MultiplayerGame MultiplayerGame) {
		Singleton<PacketDispatcher>.Instance.MultiplayerGame.SetListsInteractable(true);
		MultiplayerGame.UIUpdate();
		for(int i = 0; i < ListParent.childCount; i++) {
			Transform ThisGameStatus = ListParent.GetChild(i);
			MultiplayerGameStatus ThisGame = ThisGameStatus.GetComponent<MultiplayerGameStatus>();
			
			if(MatchID == ThisGame.MatchID) {
				// DestroyImmediate removes the child at once, so the next child shifts into index
				// i and is checked next.
				GameObject.DestroyImmediate(ThisGameStatus.gameObject);
				i--;
			}
		}
		for(int i = 0; i < MultiplayerGame.Points.Count; i++) {
			MultiplayerGame.Points[i].SetActive(false);
		}
	}

	/// <summary>
	/// Greys the row while a reward request is pending, and white restores it. UserIcon and every
	/// tinted object must be set.
	/// </summary>
	private void UIVisible(bool isVisible) {
		Color _Color = Color.white;
		if(false == isVisible) {_Color = Color.gray;}
		MatchResultText.color = _Color;
		MatchLostResultIcon.GetComponent<Image>().color = _Color;
		IconBackground.GetComponent<Image>().color = _Color;
		UserIcon.GetComponent<Image>().color = _Color;
		MyNameText.color = _Color;
		MyTimeText.color = _Color;
		OpponentInfo.GetComponent<Image>().color = _Color;
		OpponentIcon.GetComponent<Image>().color = _Color;
		OpponentNameText.color = _Color;
		OpponentTimeText.color = _Color;
	}

	

    /// <summary>
    /// onPlayMatch is called without a null check, so it must be assigned before clicks arrive.
    /// DoMatchReward also routes socket rows here.
    /// </summary>
    public void PlayMatch() {
		onPlayMatch(this);
    }
	
	public void DeleteMatch() {
		// Set before the callback, so a later CloseGame takes the user-deleted branch.
		userDeleted = true;
		onDeleteMatch(this);
    }
	
	
	
	
	/// <summary>
	/// Returns true only when the row was destroyed. Without any delete request, the row is treated
	/// as forfeited by the opponent.
	/// </summary>
	public bool CloseGame(bool tryDelete) {
		switch (ManageMode) {
			case ListManageMode.KeepOnRefresh:
				if ( !userDeleted && !tryDelete) {
					OpponentForfeit();
				}
				break;
			case ListManageMode.DestroyOnRefresh:
				if ( !userDeleted && !tryDelete) {
					OpponentForfeit();
				}
				else {
					Destroy(gameObject);
					return true;
				}				
				break;
		}
		return false;
	}

	public void OpponentForfeit() {
		// Only an active row still waiting on a turn becomes a forfeit win. It switches to
		// KeepOnRefresh so later refreshes keep it, and the result text and round sprites are not
		// redrawn here.
		if (!IsGameActive) {
			return;
		}
		if (CurrentGameStatus == OnlineGameStatus.WaitEnemyResponse || CurrentGameStatus == OnlineGameStatus.WaitPlayerResponse ||
			CurrentGameStatus == OnlineGameStatus.Unplayed)
		{
			opponentForfeit = true;
			IsGameActive = false;
			PulseAnimator.Pulse(false);
			ManageMode = ListManageMode.KeepOnRefresh;
			CurrentGameStatus = OnlineGameStatus.Won;
		}
	}
	
	void Update() {
		// Once the status is settled, the component disables itself, which stops further Update
		// calls.
		if (CurrentGameStatus == OnlineGameStatus.WaitEnemyResponse || CurrentGameStatus == OnlineGameStatus.WaitPlayerResponse ||
			CurrentGameStatus == OnlineGameStatus.Unplayed) 
		{
			return;
		}
		enabled = false;
	}
}
