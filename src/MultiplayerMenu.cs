/*
 * Drives the multiplayer sign-in form: two validated input fields (username and key) plus a
 * profile image, submitted as a login or an account creation through NetworkTools. SendForm stores
 * the credentials, starts the network call and then a wait coroutine, which polls NetworkTools
 * every half second through UpdateNetworkState until it gets a result, the client goes idle or the
 * time runs out. A successful creation chains into a login, and a login that ends online moves on
 * to the account key screen or the mode choice screen. The waitingForNetwork and lastOpResult
 * fields carry state between SendForm, the coroutines, Return and OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using uniNetwork;

using UnityEngine.UI;
using uniNetwork.NetworkPackets.RequestPackets;
using uniNetwork.NetworkPackets;
using DarkstarSharp.KeyValueExchanger;
using System;
 
public class MultiplayerMenu : IScreen {
	public RectTransform FieldPanel;
	public ProfileImageSelector ProfileImageMgr;
	public Button CreateAccountButton;
	public Text CreateAccountText;
	public GameObject btnNextLogin; 

	public Sprite ValidCheckSprite;
	public Sprite InvalidCheckSprite;

    public Text HeaderText;
    public string LoginLocaId;
    public string AccCreateLocaId;
	public Text ProfileImageText;
    public string ProfileImageLocaId;

    public Text UserNameCheckResultText;
    public string UserNameCheckResultLocaId;
    

	public string NetMsgLoginFailLocaId;
	public string NetMsgOfflineLocaId;
	public string NetMsgConnectLocaId;
	public string NetMsgOnlineLocaId;
	public string NetMsgCreateNameTaken;
	public string NetMsgLoginWrongCredentials;
	public string NetMsgLoginFailed;

	public string FieldsNotValidLocaId;

	public enum EFields
	{
		USERNAME = 0,
		KEY = 1
	}

	/// <summary>
	/// One form input. It is a struct, so it must be changed in place through fields[i]; a copy
	/// held in a local would not keep the results of Init or of a validity check.
	/// </summary>
	[System.Serializable]
	public struct Field
	{
        public RectTransform panel;
		public int minLength;
		public int maxLength;
		public string regEx;
		public Text inputText;
		/// <summary>
		/// Found by child name in Init. Text, CheckValidity and SetImage need Init to have run
		/// first, or these references are null.
		/// </summary>
		private InputField input;
		private Image validity;
		private Text defaultText;
		public string Text
		{
			get { return input.text; }
			set { input.text = value; }
		}
		public bool IsValid { get; set; }
		public bool Enabled
		{
			get { return panel.gameObject.activeSelf; }
			set { panel.gameObject.SetActive(value); }
		}
		public void Init()
		{
			// inputText and input both come from the child named "Text", one as its Text component
			// and one as its InputField.
			inputText = ToolFunctions.FindComponent<Text>(panel, "Text");
			input = ToolFunctions.FindComponent<InputField>(panel, "Text");
			validity = ToolFunctions.FindComponent<Image>(panel, "Validity");
			defaultText = ToolFunctions.FindComponent<Text>(panel, "Default");
			IsValid = false;
		}

		public void CheckValidity()
		{
			// Empty text is invalid and shows the placeholder. Non-empty text hides it and must
			// then pass each enabled limit, where a limit of 0 is off: with minLength 3 and
			// maxLength 0, "ab" fails and "abcdef" passes.
			IsValid = Text.Length > 0;
			if(IsValid)
			{
				defaultText.gameObject.SetActive(false);
				if(minLength > 0 && Text.Length < minLength)
				{
					IsValid = false;
				}
				if(maxLength > 0 && Text.Length > maxLength)
				{
					IsValid = false;	
				}
				// The pattern is matched case-insensitively and, unless it anchors itself, may
				// match any part of the text. A null pattern skips this check.
				if(regEx != null && !System.Text.RegularExpressions.Regex.IsMatch(Text, regEx , System.Text.RegularExpressions.RegexOptions.IgnoreCase))
				{
					IsValid = false;
				}
			}
			else
				defaultText.gameObject.SetActive(true);
		}


		public void SetImage(Sprite valid, Sprite invalid)
		{
			validity.sprite = IsValid ? valid : invalid;
		}
	}


	/// <summary>
	/// Indexed by EFields, so USERNAME is element 0 and KEY is element 1.
	/// </summary>
	public Field[] fields = new Field[2];

	public Text NetMessage;

	public bool useLocalHost = false;

	/// <summary>
	/// Show resets this to true. SendForm calls Login when it is set and CreateAccount otherwise.
	/// </summary>
	bool isLoginScreen = true;

	bool isFirstStart = true;

	bool formValid = false;

	bool userCredValid = false;

	/// <summary>
	/// True while a wait coroutine runs. OnDisable and Return use it to know that a pending network
	/// call must be cancelled by disconnecting.
	/// </summary>
	volatile bool waitingForNetwork = false;

    /// <summary>
    /// Set by SendForm and WaitCreateAccount, then read by WaitLogin to pick the screen that
    /// follows going online.
    /// </summary>
    OperationResult.ID lastOpResult = OperationResult.ID.None;

	void Awake()
	{
		// Copied to NetworkTools before this screen makes any network call.
		NetworkTools.useLocalHost = useLocalHost;

		// Each field must be initialised before any change callback reads its text.
		for( int i = 0; i < fields.Length; i++ )
		{
			fields[i].Init();
		}
	}

	void OnEnable()
	{
		// Each enable prepares the packet dispatcher and sends a game login request before the
		// form is used.
		Singleton<PacketDispatcher>.Instance.Init();
		Singleton<GameLogin>.Instance.GameLoginReq();

		HeaderText.text = LocaManager.GetString(AccCreateLocaId);
		CreateAccountText.text = LocaManager.GetString(AccCreateLocaId);

	}

	void OnDisable()
	{
		// Unity stops this object's coroutines when it is disabled, so a pending wait would never
		// clear its flag or disconnect by itself.
		if(waitingForNetwork)
		{
			NetworkTools.Disconnect();
			waitingForNetwork= false;
		}
	}

	public override void Show()
	{
		isLoginScreen = true;
		SetWaitNetworkMode(false);
        
        base.Show();
	}	

	/// <summary>
	/// Each edit revalidates the username and sends a name check request, with this menu as the
	/// requester.
	/// </summary>
	public void OnUsernameFieldChange( string value )
	{
		ValidateField((int)EFields.USERNAME, value, true);
		Singleton<UserNameCheck>.Instance.UserNameCheckReq(this, value);
	}

	public void OnKeyFieldChange( string value )
	{
		ValidateField((int)EFields.KEY, value, true);
	}

	void ValidateField(int index, bool globalCheck = false)
	{
		ValidateField(index, fields[index].Text, globalCheck);
	}

	/// <summary>
	/// The field's own current text is checked, and then the form validity is recomputed.
	/// </summary>
	void ValidateField(int index, string value, bool globalCheck = false)
	{

		fields[index].CheckValidity();

		GlobalValidityCheck();
	}

	public void CallGameJoin()
	{
		Singleton<GameJoin>.Instance.GameJoinReq(this, fields[(int)EFields.USERNAME].Text, ProfileImageMgr.ProfileImageId);
	}

	/// <summary>
	/// During a network wait this cancels the wait by disconnecting and showing the form again;
	/// otherwise it leaves for ReturnId.
	/// </summary>
	public override void Return()
	{
		if(waitingForNetwork)
		{
			NetworkTools.Disconnect();
			SetWaitNetworkMode(false);
			waitingForNetwork = false;
		}
		else
			Game.SetNextScreen(ReturnId);
	}

	public void SendForm()
	{
		Game.PlaySound(SoundType.button);

		// An invalid form only shows a message; nothing is stored or sent.
		if(!formValid)
		{
			MessageWindowHandler.SetMessage(LocaManager.GetString(FieldsNotValidLocaId), MessageWindowHandler.MessageType.Message);
			return;
		}

		// Taken before the call, so a direct login's WaitLogin decides with the result held before
		// this submit.
		lastOpResult = NetworkTools.LastOpResult;

		bool onlineCall = false;
		IEnumerator coWait = null;

        string username = fields[(int)EFields.USERNAME].Text;
		int avatarId = ProfileImageMgr.ProfileImageId;

		// Credentials are stored first; neither Login nor CreateAccount takes them as arguments.
		NetworkTools.StoreUserCredentials( username, avatarId );

        if(isLoginScreen)
        {
            onlineCall = NetworkTools.Login();
            coWait = WaitLogin(10,.5f);
        }
        else
        {
            onlineCall = NetworkTools.CreateAccount();
			coWait = WaitCreateAccount(10,.5f);
        }

        // A false return from the call skips the wait and goes straight to the main menu.
        if( !onlineCall )
        {
            Game.SetNextScreen(ScreenID.mainmenu);
        }
        else
		{
			if(coWait != null) StartCoroutine(coWait);	
		}
    }
	

	/// <summary>
	/// activeInHierarchy is also false under an inactive parent, and calling SetActive(true) on the
	/// image alone does not change that.
	/// </summary>
	void SetValidityImage(Image tImage,bool val)
	{
		if(!tImage.gameObject.activeInHierarchy)
		{
			tImage.gameObject.SetActive(true);
		}
		tImage.sprite = val ? ValidCheckSprite : InvalidCheckSprite;
	}

	bool GlobalValidityCheck()
	{
		// Only the username decides form validity. The key field is checked and marked but does
		// not block sending.
		formValid = fields[(int)EFields.USERNAME].IsValid;
		return formValid;
	}


	public void SwitchToAccountRecover()
	{
		Game.SetNextScreen(ScreenID.multiplayerAccountRecovery);
		Game.PlaySound(SoundType.button);
	}

	/// <summary>
	/// The input panel and the network message are never shown together.
	/// </summary>
	void SetWaitNetworkMode(bool enable)
	{		
		FieldPanel.gameObject.SetActive(!enable);
		NetMessage.gameObject.SetActive(enable);
	}

	/// <summary>
	/// Polls until a result other than None arrives or the time runs out. With ignoreClient set, an
	/// idle client does not end the wait. With timeOut 10 and waitInterval 0.5, that is about 20
	/// polls.
	/// </summary>
	IEnumerator WaitCreateAccount(float timeOut = 10, float waitInterval = .5f)
	{
		waitingForNetwork = true;

		SetWaitNetworkMode(true);

		float start = Time.realtimeSinceStartup;

		while(true)
		{
			
			lastOpResult = NetworkTools.LastOpResult;

			if(lastOpResult != OperationResult.ID.None)
				break;

			if(!UpdateNetworkState(start, timeOut , true))
				break;

			yield return new WaitForSeconds(waitInterval);

		};


		// The connection is closed whatever the outcome; a successful result then opens a new one
		// through Login.
		NetworkTools.Disconnect();

		SetWaitNetworkMode(false);

		waitingForNetwork = false;

		// These three results log in at once and wait for it in WaitLogin. Failed and NameTaken
		// only show a message, and any other result shows nothing.
		if (lastOpResult == OperationResult.ID.CreateAccount_Success
			|| lastOpResult == OperationResult.ID.CreateAccount_Recovered
			|| lastOpResult == OperationResult.ID.Login_Credentials)
        {
			if (NetworkTools.Login())
				StartCoroutine(WaitLogin(10, .5f));
		}
		else if (lastOpResult != OperationResult.ID.None)
		{
			switch (lastOpResult)
			{
				case OperationResult.ID.Failed:
					{
						MessageWindowHandler.SetMessage(LocaManager.GetString(NetMsgLoginFailed), MessageWindowHandler.MessageType.Message);
						break;
					}
				case OperationResult.ID.CreateAccount_NameTaken:
					{
						MessageWindowHandler.SetMessage(LocaManager.GetString(NetMsgCreateNameTaken), MessageWindowHandler.MessageType.Message);
						break;
					}
			}
		}
	}

	/// <summary>
	/// Polls until the client is no longer busy or the time runs out, then chooses the next step
	/// from the online state.
	/// </summary>
	IEnumerator WaitLogin(float timeOut = 10, float waitInterval = .5f)
	{
		waitingForNetwork = true;

		SetWaitNetworkMode(true);

		float start = Time.realtimeSinceStartup;

		while(true)
		{
			if(!UpdateNetworkState(start, timeOut))
				break;

			yield return new WaitForSeconds(waitInterval);
		};

		waitingForNetwork = false;

		if(!NetworkTools.IsOnline)
		{
			SetWaitNetworkMode(false);//only disable if not switching to next screen
		}
		else
		{
			// Only a login that follows a new account creation goes to the account key screen;
			// every other online login goes to mode choice.
			if(lastOpResult == OperationResult.ID.CreateAccount_Success)
			{
				Game.SetNextScreen(ScreenID.multiplayerAccountKey);
			}
			else
				Game.SetNextScreen(ScreenID.multiplayerChooseMode);

		}
	}

	/// <summary>
	/// Polls the same way as WaitLogin, then always returns to the main menu once the client is
	/// idle or the timeout passes.
	/// </summary>
	IEnumerator WaitDisconnect(float timeOut = 10, float waitInterval = .5f)
	{
		waitingForNetwork = true;

		SetWaitNetworkMode(true);

		float start = Time.realtimeSinceStartup;

		while(true)
		{
			if(!UpdateNetworkState(start, timeOut))
				break;

			yield return new WaitForSeconds(waitInterval);
		};

		SetWaitNetworkMode(false);

		waitingForNetwork = false;

		Game.SetNextScreen(ScreenID.mainmenu);
	}


	/// <summary>
	/// Shows the client state on each poll and returns false to stop polling. Offline and Failed
	/// open a message window on each poll in which that state holds, while Connecting and Online
	/// set the inline text. Times come from realtimeSinceStartup, so the time scale does not affect
	/// them.
	/// </summary>
	bool UpdateNetworkState(float startTime, float timeOut, bool ignoreClient = false)
	{
		NetMessage.text = string.Empty;

		switch(NetworkTools.ClientState)
		{
			case Client.State.None:
			break;
			case Client.State.Offline:
			{
				MessageWindowHandler.SetMessage(LocaManager.GetString(NetMsgOfflineLocaId), MessageWindowHandler.MessageType.Message);
			}break;
			case Client.State.Connecting:
			{
				NetMessage.text = LocaManager.GetString(NetMsgConnectLocaId);

			}break;
			case Client.State.Failed:
			{
				MessageWindowHandler.SetMessage(LocaManager.GetString(NetMsgLoginWrongCredentials), MessageWindowHandler.MessageType.Message);

			}break;
			case Client.State.Online:
			{
				NetMessage.text = LocaManager.GetString(NetMsgOnlineLocaId);
				
			}break;
			case Client.State.Disconnecting:
			{
				NetMessage.text = string.Empty;

			}break;
			
		}

		float elapsedTime = Time.realtimeSinceStartup - startTime ;

		if( elapsedTime >= timeOut )
		{
			MessageWindowHandler.SetMessage(LocaManager.GetString(NetMsgLoginFailed), MessageWindowHandler.MessageType.Message);				
		}

		// Example: a wait started at 100.0 and polled at 110.2 with timeOut 10 has an elapsed time
		// of 10.2. The failure message shows, and false is returned even with ignoreClient set.
		if( elapsedTime >= timeOut
		|| (!ignoreClient && !NetworkTools.IsBusy ))
		{
			return false;
		}

		return true;
	}
}
