using System.Diagnostics;
using System.Text;
using System.Threading;
using uniNetwork;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The game scene with the older login form (_MultiplayerMenu: name, password and its repeat) as its
/// multiplayer screen, which talks to the socket server (DarkstarSharp). Its frames keep pace with the
/// clock on the wall while a socket session is open, and the lobby channel's receiver is in it.
/// </summary>
public static class SocketScene
{
	public static void Build()
	{
		GameScene.Build();

		// The login form takes the place of the multiplayer screen.
		Game game = GameObject.Find("global").GetComponent<Game>();
		IScreen old = game.screens.Find(s => s.id == ScreenID.multiplayer);
		_MultiplayerMenu login = GameScene.Screen<_MultiplayerMenu>("MultiplayerLogin", ScreenID.multiplayer, ScreenID.mainmenu, true);
		login.transform.SetSiblingIndex(old.transform.GetSiblingIndex());
		game.screens.Remove(old);
		Object.DestroyImmediate(old.gameObject);

		login.FieldPanel = GameScene.UI("FieldPanel", login.transform).GetComponent<RectTransform>();
		login.fields = new _MultiplayerMenu.Field[] {
			Row(login, "UserName", "MultiplayerMenu.UserName", "OnUsernameFieldChange", 3, 16, "^[a-z0-9_]+$"),
			Row(login, "Password", "_MultiplayerMenu.Password", "OnPasswordFieldChange", 4, 0, ""),
			Row(login, "RePassword", "_MultiplayerMenu.RePassword", "OnRePasswordFieldChange", 4, 0, ""),
			Row(login, "Key", "MultiplayerMenu.Key", "OnKeyFieldChange", 0, 32, "") };
		// The form has no use for the key: recovery has a screen of its own.
		login.fields[3].panel.gameObject.SetActive(false);
		login.CreateAccountButton = GameScene.Btn(login.transform, "CreateAccount", null, login, "ToggleAccountLoginCreation");
		login.CreateAccountText = GameScene.Label(login.CreateAccountButton.transform, "Label", null);
		login.SendFormButton = GameScene.Btn(login.transform, "Send", null, login, "SendForm");
		login.btnNextLogin = GameScene.Label(login.SendFormButton.transform, "NextLogin", "MultiplayerMenu.NextLogin").gameObject;
		login.btnNextCreate = GameScene.Label(login.SendFormButton.transform, "NextCreate", "MultiplayerMenu.AccCreate").gameObject;
		GameScene.Btn(login.transform, "Recover", "MultiplayerMenu.Recover", login, "SwitchToAccountRecover");
		login.ValidCheckSprite = new Sprite();
		login.ValidCheckSprite.name = "valid";
		login.InvalidCheckSprite = new Sprite();
		login.InvalidCheckSprite.name = "invalid";
		login.LoginLocaId = "MultiplayerMenu.Login";
		login.AccCreateLocaId = "MultiplayerMenu.AccCreate";
		login.NetMsgLoginFailLocaId = "MultiplayerMenu.NetMsgLoginFail";
		login.NetMsgOfflineLocaId = "MultiplayerMenu.NetMsgOffline";
		login.NetMsgConnectLocaId = "MultiplayerMenu.NetMsgConnect";
		login.NetMsgOnlineLocaId = "MultiplayerMenu.NetMsgOnline";
		login.NetMsgCreateNameTaken = "MultiplayerMenu.CreateNameTaken";
		login.NetMsgLoginWrongCredentials = "_MultiplayerMenu.LoginWrongCredentials";
		login.NetMsgLoginFailed = "MultiplayerMenu.LoginFailed";
		login.FieldsNotValidLocaId = "MultiplayerMenu.FieldsNotValid";
		GameScene.Fill(login);

		new GameObject("RealTimeFrames").AddComponent<RealTimeFrames>();
		new GameObject("LobbyChannel").AddComponent<LobbyChannel>();
	}

	/// <summary>
	/// One input row as _MultiplayerMenu.Field.Init finds it: the InputField "Text", the "Validity"
	/// image and the "Default" placeholder.
	/// </summary>
	static _MultiplayerMenu.Field Row(_MultiplayerMenu login, string name, string locaId, string onChange, int minLength, int maxLength, string regEx)
	{
		_MultiplayerMenu.Field field = new _MultiplayerMenu.Field();
		field.panel = GameScene.UI(name, login.FieldPanel).GetComponent<RectTransform>();
		GameScene.Label(field.panel, "Label", locaId);
		GameScene.Listen(GameScene.UI<InputField>("Text", field.panel).onValueChanged, login, onChange);
		GameScene.UI<Image>("Validity", field.panel);
		GameScene.Label(field.panel, "Default", locaId + "Default");
		field.minLength = minLength;
		field.maxLength = maxLength;
		field.regEx = regEx;
		return field;
	}
}

/// <summary>
/// While a socket session is open (the client's object "_CLIENT" exists), each frame lasts as long on
/// the wall clock as on the host's: the server answers in real time, and the game waits for it by
/// the frames' time.
/// </summary>
public class RealTimeFrames : MonoBehaviour
{
	Stopwatch lastFrame = Stopwatch.StartNew();

	void Update()
	{
		int rest = (int)(Time.deltaTime * 1000f - lastFrame.ElapsedMilliseconds);
		if (rest > 0 && GameObject.Find("_CLIENT") != null)
			Thread.Sleep(rest);
		lastFrame.Restart();
	}
}

/// <summary>
/// The receiver that ChannelManager.Connect binds to the channel "lobby", which the server joins
/// every player to: it shows the last message on the channel, and sends what its field message is
/// set to (set LobbyChannel message TEXT).
/// </summary>
public class LobbyChannel : MonoBehaviour, IChannelReceiver
{
	public string message;
	string received = "";
	ChannelManager boundTo;
	IChannelSender sender;

	void Update()
	{
		// Each new session has a ChannelManager of its own.
		if (ChannelManager.Instance != null && ChannelManager.Instance != boundTo)
		{
			boundTo = ChannelManager.Instance;
			sender = boundTo.Connect("lobby", this);
		}
		if (sender != null && !string.IsNullOrEmpty(message))
		{
			sender.Send(Encoding.UTF8.GetBytes(message));
			message = null;
		}
	}

	void OnGUI()
	{
		if (received.Length > 0)
			GUILayout.Label("lobby: " + received);
	}

	public void OnReceive(byte[] data)
	{
		received = Encoding.UTF8.GetString(data);
	}

	public void OnDisconnect()
	{
		received = "";
	}
}
