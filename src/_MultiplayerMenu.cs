/*
 * Runs the login and account-creation form for online play. OnEnable fills the fields from stored
 * credentials and picks login or creation mode, each edit revalidates one field and recomputes
 * formValid, and SendForm hashes and stores the credentials before starting the request through
 * NetworkTools. Coroutines then poll NetworkTools every half second for up to ten seconds, showing
 * the client state, and either move to the next screen or restore the form. waitingForNetwork
 * marks that a request is in flight, so leaving the screen disconnects it.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using System;
using uniNetwork;

public class _MultiplayerMenu : IScreen
{
    public RectTransform FieldPanel;

    /// <summary>
    /// Fields live in an array and are changed through fields[i], since copying this struct into a
    /// local would change only the copy.
    /// </summary>
    [Serializable]
    public struct Field
    {
        public RectTransform panel;

        public int minLength;
        public int maxLength;

        public string regEx;

        private InputField input;
        private Image validity;
        private Text defaultText;

        public string Text { get { return this.input.text; } set { this.input.text = value; } }
        public bool IsValid { get; set; }

        public bool Enabled { get { return this.panel.gameObject.activeSelf; } set { this.panel.gameObject.SetActive(value); } }

        /// <summary>
        /// Must run before any other member, because Text and CheckValidity read the components
        /// looked up here.
        /// </summary>
        public void Init()
        {
            this.input = ToolFunctions.FindComponent<InputField>(this.panel, "Text");
            this.validity = ToolFunctions.FindComponent<Image>(this.panel, "Validity");
            this.defaultText = ToolFunctions.FindComponent<Text>(this.panel, "Default");

            this.IsValid = false;
        }

        public void CheckValidity()
        {
            // Empty text is invalid and shows the placeholder; a zero minLength or maxLength means
            // no bound, and regEx is matched ignoring case. For example, minLength 4, maxLength 16
            // and the text "abc" give an invalid field.
            IsValid = this.Text.Length > 0;

            if (IsValid)
            {
                this.defaultText.gameObject.SetActive(false);

                // we have some text -> validate it only!
                if (minLength > 0 && Text.Length < minLength) IsValid = false;
                if (maxLength > 0 && Text.Length > maxLength) IsValid = false;
                if (regEx != null && !Regex.IsMatch(Text, regEx, RegexOptions.IgnoreCase)) IsValid = false;
            }
            else
            {
                this.defaultText.gameObject.SetActive(true);
            }

        }

        public void SetImage(Sprite valid, Sprite invalid)
        {
            this.validity.sprite = this.IsValid ? valid : invalid;
        }
    }

    /// <summary>
    /// Indices into fields; KEY is validated on change but does not count toward formValid.
    /// </summary>
    private const int USERNAME = 0;
    private const int PASSWORD = 1;
    private const int REPASSWORD = 2;
    private const int KEY = 3;

    public Field[] fields = new Field[4];
    bool isFirstStart = true;
    private bool isLoginScreen = true;

    public ProfileImageSelector ProfileImageMgr;
    public Button CreateAccountButton;
    public Text CreateAccountText;
    public GameObject btnNextLogin;
    public GameObject btnNextCreate;

    public Sprite ValidCheckSprite;
    public Sprite InvalidCheckSprite;

    public Button SendFormButton;
    public Text HeaderText;

    public string LoginLocaId;
    public string AccCreateLocaId;

    public string NetMsgLoginFailLocaId;
    public string NetMsgOfflineLocaId;
    public string NetMsgConnectLocaId;
    public string NetMsgOnlineLocaId;
    public string NetMsgCreateNameTaken;
    public string NetMsgLoginWrongCredentials;
    public string NetMsgLoginFailed;

    public string FieldsNotValidLocaId;

    public Text NetMessage;
    public bool useLocalHost = false;

    private void Awake()
    {
        // Copied into NetworkTools before any request is made.
        uniNetwork.NetworkTools.useLocalHost = useLocalHost;
        for (int i = 0; i < fields.Length; ++i)
        {
            fields[i].Init();
        }
    }

    void OnEnable()
    {
        if(!uniNetwork.NetworkTools.IsOnline)
        {
            NetMessage.gameObject.SetActive(false);
            string username;
            string passwordHash;
            int icon;
            // A stored password is already a hash, so it fills both password fields, and
            // passwordIsHashed stops SendForm from hashing it again.
            if (uniNetwork.NetworkTools.LoadUserCredentials(out username, out passwordHash, out icon))
            {
                fields[USERNAME].Text = username;
                fields[PASSWORD].Text = passwordHash;
                fields[REPASSWORD].Text = passwordHash;
                ProfileImageMgr.gameObject.SetActive(false);

                passwordIsHashed = true;
                isLoginScreen = true;
            }
            else
            {
                fields[USERNAME].Text = string.Empty;
                fields[PASSWORD].Text = string.Empty;
                fields[REPASSWORD].Text = string.Empty;
                ProfileImageMgr.gameObject.SetActive(false);

                passwordIsHashed = false;
                isLoginScreen = false;
            }

            // Stored credentials marked valid select login mode and hide the repeat field;
            // otherwise the creation form is shown with the profile image.
            userCredValid = uniNetwork.NetworkTools.AreUserCredentialsValid();

            if (userCredValid)
            {
                fields[REPASSWORD].Enabled = false;
                ProfileImageMgr.gameObject.SetActive(false);

                HeaderText.text = LocaManager.GetString(LoginLocaId);
                isLoginScreen = true;
            }
            else
            {
                fields[REPASSWORD].Enabled = true;
                HeaderText.text = LocaManager.GetString(AccCreateLocaId);
                ProfileImageMgr.gameObject.SetActive(true);
                isLoginScreen = false;
            }
        }

        // Revalidating every field brings IsValid in line with the filled-in text before the form
        // check.
        for (int i = 0; i < fields.Length; ++i)
            ValidateField(i, false);

        GlobalValidityCheck();

        if (!isLoginScreen)
            CreateAccountText.text = LocaManager.GetString(LoginLocaId);
        else
            CreateAccountText.text = LocaManager.GetString(AccCreateLocaId);

        btnNextLogin.SetActive(isLoginScreen);
        btnNextCreate.SetActive(!isLoginScreen);

        waitingForNetwork = false;

        // A form that is already valid here, as with stored credentials, is submitted at once
        // without user input.
        if(GlobalValidityCheck())
        {
            SendForm();
        }
    }

    void OnDisable()
    {
        // Leaving the screen while a request is pending drops the connection.
        if (waitingForNetwork)
        {
            uniNetwork.NetworkTools.Disconnect();
            waitingForNetwork = false;
        }
    }

    #region boardwalk
    public override void Show()
    {
        // Every Show starts in login mode, with the form visible and the network message hidden.
        isLoginScreen = true;
        SetWaitNetworkMode(false);
        base.Show();
    }
    #endregion

    public void OnUsernameFieldChange(string value)
    {
        ValidateField(USERNAME, value, true);
    }

    private bool passwordIsHashed = false;

    public void OnPasswordFieldChange(string value)
    {
        // Typed text is plain, so it must be hashed on submit; the repeat field is rechecked
        // because its match depends on this one.
        this.passwordIsHashed = false;

        ValidateField(PASSWORD, value, true);

        ValidateField(REPASSWORD, true);
    }

    public void OnRePasswordFieldChange(string value)
    {
        ValidateField(REPASSWORD, value, true);
    }

    public void OnKeyFieldChange(string value)
    {
        ValidateField(KEY, value, true);
    }

    void ValidateField(int index, bool globalCheck = false)
    {
        // Validates the field's current text, for calls whose value does not come from an input
        // event.
        ValidateField(index, fields[index].Text, globalCheck);
    }

    void ValidateField(int index, string value, bool globalCheck = false)
    {
        fields[index].CheckValidity();

        // if this is the repassword field -> also check for correct password
        if (index == REPASSWORD)
        {
            // A repeat field that differs from the password is invalid even when its own length
            // and pattern pass.
            if (fields[PASSWORD].Text.CompareTo(value) != 0)
                fields[index].IsValid = false;
        }

        fields[index].SetImage(this.ValidCheckSprite, this.InvalidCheckSprite);

        GlobalValidityCheck();
    }

    public override void Return()
    {
        if (waitingForNetwork)
        {
            // Stops the polling coroutine and disconnects so that no screen change follows; the
            // form then reappears.
            StopAllCoroutines();
            uniNetwork.NetworkTools.Disconnect();
            this.SetWaitNetworkMode(false);
            waitingForNetwork = false;
        }
        else
        {
            Game.SetNextScreen(ReturnId);         
        }
    }

    OperationResult.ID lastOpResult;
    /// <summary>
    /// True from the start of a wait coroutine until it ends, and read by OnDisable and Return.
    /// </summary>
    volatile bool waitingForNetwork = false;

    public void SendForm()
    {
        Game.PlaySound(SoundType.button);

        // formValid is only as current as the last GlobalValidityCheck.
        if (!formValid)
        {
            MessageWindowHandler.SetMessage(LocaManager.GetString(FieldsNotValidLocaId), MessageWindowHandler.MessageType.Message);
            return;
        }

        // WaitLogin chooses the next screen from lastOpResult, so on a direct login it sees the
        // result that was current at submit time.
        this.lastOpResult = uniNetwork.NetworkTools.LastOpResult;
        bool started = false;
        IEnumerator coWait = null;

        string username = fields[USERNAME].Text;
        string password = fields[PASSWORD].Text;
        int icon = this.ProfileImageMgr.ProfileImageId;

        // The hash takes the username as well as the password.
        if(!this.passwordIsHashed)
        {
            // hash password from text input
            password = uniNetwork.NetworkTools.HashPassword(username, password);
        }
        // Stored before the request, since AccountData answers the server's account-data request
        // from these stored credentials.
        uniNetwork.NetworkTools.StoreUserCredentials(username, password, icon);

        if (this.isLoginScreen)
        {
            started = uniNetwork.NetworkTools.Login();
            coWait = WaitLogin();
        }
        else
        {
            started = uniNetwork.NetworkTools.CreateAccount();
            coWait = WaitCreateAccount();
        }

        // A request that could not be started leads to the main menu.
        if(!started)
        {
            Game.SetNextScreen(ScreenID.mainmenu);
        }
        else if(coWait != null)
        {
            StartCoroutine(coWait);
        }
    }

    void SetValidityImage(Image tImage, bool val)
    {
        if (!tImage.gameObject.activeInHierarchy)
            tImage.gameObject.SetActive(true);

        tImage.sprite = val ? this.ValidCheckSprite : this.InvalidCheckSprite;
    }

    bool formValid;
    bool userCredValid;

    private bool GlobalValidityCheck()
    {
        // The repeat field counts only while it is enabled, that is, in creation mode; in login
        // mode a valid username and password are enough.
        formValid = fields[USERNAME].IsValid && fields[PASSWORD].IsValid;
        
        if(fields[REPASSWORD].Enabled)
            formValid = formValid && fields[REPASSWORD].IsValid;

        SendFormButton.interactable = formValid;

        return formValid;
    }

    public void SwitchToAccountRecover()
    {
        Game.SetNextScreen(ScreenID.multiplayerAccountRecovery);
        Game.PlaySound(SoundType.button);
    }

    public void ToggleAccountLoginCreation()
    {
        Game.PlaySound(SoundType.button);

        // The header names the current mode and the toggle button names the other one.
        if (isLoginScreen)
        {
            isLoginScreen = false;
            HeaderText.text = LocaManager.GetString(AccCreateLocaId);
            CreateAccountText.text = LocaManager.GetString(LoginLocaId);
        }
        else
        {
            isLoginScreen = true;
            HeaderText.text = LocaManager.GetString(LoginLocaId);
            CreateAccountText.text = LocaManager.GetString(AccCreateLocaId);
        }

        btnNextLogin.SetActive(isLoginScreen);
        btnNextCreate.SetActive(!isLoginScreen);
        fields[REPASSWORD].Enabled = !isLoginScreen;
        ProfileImageMgr.gameObject.SetActive(!isLoginScreen);

        fields[USERNAME].Text = string.Empty;
        fields[PASSWORD].Text = string.Empty;
        fields[REPASSWORD].Text = string.Empty;

        // passwordIsHashed and userCredValid are cleared, since the emptied fields no longer hold
        // stored credentials.
        GlobalValidityCheck();
        this.passwordIsHashed = false;
        userCredValid = false;
    }

    void SetWaitNetworkMode(bool enable)
    {
        this.FieldPanel.gameObject.SetActive(!enable);
        this.NetMessage.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Polls with ignoreClient set, so it keeps waiting until NetworkTools.LastOpResult leaves None
    /// or timeOut runs out, not merely until the network is idle. Afterwards it disconnects. A
    /// successful creation, recovery or credentials reply then starts a login with WaitLogin, while
    /// Failed and NameTaken show their messages.
    /// </summary>
    IEnumerator WaitCreateAccount(float timeOut = 10.0f, float waitInterval = 0.5f)
    {
        waitingForNetwork = true;
        this.SetWaitNetworkMode(true);

        float startTime = Time.realtimeSinceStartup;
        while (true)
        {
            lastOpResult = uniNetwork.NetworkTools.LastOpResult;

            if (lastOpResult != OperationResult.ID.None)
                break;            

            if (!this.UpdateNetworkState(startTime, timeOut, true))
                break;

            yield return new WaitForSeconds(waitInterval);
        }

        uniNetwork.NetworkTools.Disconnect();

        this.SetWaitNetworkMode(false);
        this.waitingForNetwork = false;

        // lastOpResult stays set, so WaitLogin later sends a CreateAccount_Success on to the key
        // screen.
        if(lastOpResult == (OperationResult.ID.CreateAccount_Success)
            || lastOpResult == (OperationResult.ID.CreateAccount_Recovered)
            || lastOpResult == (OperationResult.ID.Login_Credentials))
        {
            if (uniNetwork.NetworkTools.Login())
            {
                StartCoroutine(WaitLogin());
            }
        }
        else if (lastOpResult != OperationResult.ID.None)
        {
            if (lastOpResult == OperationResult.ID.Failed)
            {
                MessageWindowHandler.SetMessage(LocaManager.GetString(NetMsgLoginFailed), MessageWindowHandler.MessageType.Message);
            }
            else if(lastOpResult == OperationResult.ID.CreateAccount_NameTaken)
            {
                MessageWindowHandler.SetMessage(LocaManager.GetString(NetMsgCreateNameTaken), MessageWindowHandler.MessageType.Message);
            }
        }

        yield break;
    }

    /// <summary>
    /// Waits until NetworkTools is no longer busy or timeOut passes. Being offline after that
    /// restores the form; otherwise lastOpResult picks the account key screen after a new account
    /// and the mode choice screen in every other case.
    /// </summary>
    IEnumerator WaitLogin(float timeOut = 10.0f, float waitInterval = 0.5f)
    {
        waitingForNetwork = true;
        this.SetWaitNetworkMode(true);

        float startTime = Time.realtimeSinceStartup;
        while (true)
        {
            if (!this.UpdateNetworkState(startTime, timeOut))
                break;

            yield return new WaitForSeconds(waitInterval);
        }
        
        this.waitingForNetwork = false;

        if (!uniNetwork.NetworkTools.IsOnline)
        {
            this.SetWaitNetworkMode(false);
        }
        else if(lastOpResult == OperationResult.ID.CreateAccount_Success)
        {
            Game.SetNextScreen(ScreenID.multiplayerAccountKey);
        }
        else
        {
            Game.SetNextScreen(ScreenID.multiplayerChooseMode);
        }
    }

    /// <summary>
    /// Same polling as WaitLogin, after which it always returns to the main menu.
    /// </summary>
    IEnumerator WaitDisconnect(float timeOut = 10.0f, float waitInterval = 0.5f)
    {
        waitingForNetwork = true;
        this.SetWaitNetworkMode(true);

        float startTime = Time.realtimeSinceStartup;
        while (true)
        {
            if (!this.UpdateNetworkState(startTime, timeOut))
                break;

            yield return new WaitForSeconds(waitInterval);
        }

        this.SetWaitNetworkMode(false);
        this.waitingForNetwork = false;

        Game.SetNextScreen(ScreenID.mainmenu);
    }

    /// <summary>
    /// Shows the current client state for one poll and reports whether to keep waiting. Offline and
    /// Failed raise a message window on each poll for as long as they hold. It returns false once
    /// timeOut is reached, with the failure message shown, or when ignoreClient is false and
    /// NetworkTools is no longer busy. For example, startTime 100 and a current time of 110.2 with
    /// timeOut 10 give a diff of 10.2, so it returns false.
    /// </summary>
    bool UpdateNetworkState(float startTime, float timeOut, bool ignoreClient = false)
    {
        this.NetMessage.text = string.Empty;

        switch (uniNetwork.NetworkTools.ClientState)
        {
            case Client.State.None:
                break;

            case Client.State.Offline:
                MessageWindowHandler.SetMessage(LocaManager.GetString(NetMsgOfflineLocaId), MessageWindowHandler.MessageType.Message);
                break;

            case Client.State.Connecting:
                this.NetMessage.text = LocaManager.GetString(NetMsgConnectLocaId);
                break;

            case Client.State.Failed:
                MessageWindowHandler.SetMessage(LocaManager.GetString(NetMsgLoginWrongCredentials), MessageWindowHandler.MessageType.Message);
                break;
            
            case Client.State.Online:
                this.NetMessage.text = LocaManager.GetString(NetMsgOnlineLocaId);
                break;

            case Client.State.Disconnecting:
                this.NetMessage.text = string.Empty;
                break;

            default:
                break;
        }

        float diff = Time.realtimeSinceStartup - startTime;
        if (diff >= timeOut)
        {
            MessageWindowHandler.SetMessage(LocaManager.GetString(NetMsgLoginFailed), MessageWindowHandler.MessageType.Message);
        }

        return !(diff >= timeOut || (!ignoreClient && !uniNetwork.NetworkTools.IsBusy));
    }
}
