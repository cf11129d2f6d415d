/*
 * Holds one SimpleClient session. Login starts it, the listener callbacks move a State value and
 * raise OnStateChange, and Update polls network reachability once a second. While logged in,
 * Update first lets the CommandHandler run parsed commands and then flushes queued outgoing
 * messages. When reachability drops, Update marks the connection lost and logs in again once the
 * network returns. Disconnect either destroys the object at once or logs out and leaves the
 * destruction to Update after the server confirms.
 */
using UnityEngine;
using System.Collections;
using DarkstarSharp;
using uniNetwork.Commands;
using System.Collections.Generic;

public class Client : MonoBehaviour, SimpleClientListener
{
    #region client state
    public enum State
    {
        None,
        Offline,
        Connecting,
        Failed,
        Online,
        Disconnecting
    }

    public delegate void StateChange(State state);

    private State state;
    public StateChange OnStateChange;
    #endregion

    public string serverAddress = "localhost";

    SimpleClient client;
    PasswordAuthentication authentication;

    /// <summary>
    /// loggedIn gates per-frame sending and command processing; autoDestroy asks Update to destroy
    /// the object once the state is Offline; lostConnection makes Update log in again when
    /// reachability returns.
    /// </summary>
    bool loggedIn;
    bool autoDestroy;
    bool lostConnection;

    /// <summary>
    /// Filled by Send without immediate and emptied by Update only while logged in, so messages
    /// queued while offline wait for the next session.
    /// </summary>
    private Queue<byte[]> outgoingMessages;

    private CommandHandler commandHandler;

    private UnityEngine.NetworkReachability currNetworkState;
    private const float TEST_INTERVAL = 1.0f; // one second
    private float accCheckTime = 0.0f;

    #region monobehaviour functions
    void Awake()
    {
        Debug.Log("Client: Awake");

        this.currNetworkState = Application.internetReachability;

        this.client = null;
        this.state = State.None;
        this.loggedIn = false;
        this.outgoingMessages = new Queue<byte[]>();
    }

    void OnDestroy()
    {
        Debug.Log("Client: OnDestroy");

        SetState(State.None);

        if (client != null)
        {
            if (loggedIn)
            {
                client.Logout(true);
            }

            client = null;
        }

        if (this.commandHandler != null)
        {
            this.commandHandler.OnDestroy();
            this.commandHandler = null;
        }
    }

    void Update()
    {
        // accCheckTime holds the time of the last check, so reachability is re-read at most once
        // per TEST_INTERVAL.
        float diff = (Time.realtimeSinceStartup - this.accCheckTime);
        if (diff >= Client.TEST_INTERVAL)
        {
            this.accCheckTime = Time.realtimeSinceStartup;
            this.currNetworkState = Application.internetReachability;
        }

        if (this.loggedIn 
            && this.currNetworkState == UnityEngine.NetworkReachability.NotReachable 
            && !this.lostConnection)
        {
            Debug.Log("Lost connection");
            this.lostConnection = true;
            this.loggedIn = false;
        }
        else if (this.lostConnection 
            && this.currNetworkState != UnityEngine.NetworkReachability.NotReachable)
        {
            Debug.Log("Recover connection");
            this.lostConnection = false;
            // Reuses the existing SimpleClient instead of creating one, which Login would refuse
            // anyway while client is set.
            this.client.login(this.serverAddress, uniNetwork.Config.PORT);
        }

        if (!loggedIn)
        {
            // Disconnect(true) sets autoDestroy; the Disconnected callback then makes the state
            // Offline, and this frame destroys the object.
            if (autoDestroy && state == State.Offline)
            {
                DestroyImmediate(this.gameObject);
                autoDestroy = false;
            }
            return;
        }

        if (this.commandHandler != null)
        {
            if(commandHandler.NeedsProcessing)
                this.commandHandler.ProcessQueue();
        }

        while (this.outgoingMessages.Count > 0)
        {
            byte[] message = this.outgoingMessages.Dequeue();

            this.client.SessionSend(message);
        }
    }

    /// <summary>
    /// Once Login has been called, pausing logs out and marks the connection as lost, so the
    /// reconnect path above runs on resume.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (this.client == null)
            return;
        // Zero makes the next Update re-read reachability, once a second has passed since startup,
        // instead of keeping the value from before the pause.
        this.accCheckTime = 0.0f;
        this.client.Logout(true);
        this.lostConnection = true;
        this.loggedIn = false;
    }
    #endregion

    #region client functions
    void SetState(State newState)
    {
        // Setting the same state twice raises no event.
        if (newState == this.state)
            return;

        this.state = newState;
        if (this.OnStateChange != null)
        {
            this.OnStateChange(state);
        }
    }

    public void Login(string name, string password)
    {
        // client is cleared only in OnDestroy, so one Client object accepts Login once; later
        // logins go through the reconnect path in Update.
        if (client != null)
        {
            Debug.Log("Client: login not possible, client interface still valid!");
            return;
        }

        this.authentication = new PasswordAuthentication(name, password);

        Debug.Log(name);

        SetState(State.Connecting);
        Debug.Log("Client: login to " + serverAddress + ":" + uniNetwork.Config.PORT);
        client = new SimpleClient(this);
        client.login(serverAddress, uniNetwork.Config.PORT);
    }

    public void Disconnect(bool destroyAfterLogout)
    {
        // Any state but Online has no session to end, so the object is destroyed straight away
        // without a logout.
        if (state != State.Online)
        {
            Debug.Log("Client: destroy client object...");
            DestroyImmediate(this.gameObject);
            return;
        }

        Debug.Log("Client: disconnecting...");
        SetState(State.Disconnecting);
        autoDestroy = destroyAfterLogout;
        client.Logout(false);
    }
    #endregion

    #region SimpleClientListener interface

    void SimpleClientListener.LoggedIn(byte[] reconnectKey)
    {
        loggedIn = true;
        SetState(State.Online);

        // Replaces any handler from an earlier session, so each login starts with an empty command
        // queue.
        this.commandHandler = new uniNetwork.Commands.CommandHandler();

        Debug.Log("Client: login success!");
    }

    void SimpleClientListener.LoginFailed(string reason)
    {
        SetState(State.Failed);
        loggedIn = false;
        // Tried again only when the network comes back, not at once.
        lostConnection = this.currNetworkState == UnityEngine.NetworkReachability.NotReachable;

        Debug.LogWarning("Client: login failed, " + reason);
    }

    void SimpleClientListener.ReceivedMessage(byte[] message)
    {
        Debug.Log("Client: recv " + message.Length);

        if (this.commandHandler != null)
        {
            this.commandHandler.OnMessageReceived(message);
        }
    }

    void SimpleClientListener.Disconnected(bool forced, string message)
    {
        // Ignored once loggedIn is already false, as after a lost connection or a pause, so those
        // cases raise no Offline state.
        if (!loggedIn) return;
        loggedIn = false;

        Debug.Log("Client: disconnected, message = " + message);
        SetState(State.Offline);
    }

    PasswordAuthentication SimpleClientListener.GetPasswordAuthentication()
    {
        return authentication;
    }

    ClientChannelListener SimpleClientListener.JoinedChannel(ClientChannel channel)
    {
        Debug.Log("Client: joined channel " + channel.Name);
        // Hands the channel to ChannelManager, which keys its listener by the base channel name.
        return ChannelManager.Instance.OnChannelJoin(channel);
    }
    #endregion

    #region public sender functions
    public void Send(byte[] message, bool immediate)
    {
        if (message == null || message.Length == 0) return;

        // Non-immediate messages leave in the next Update while logged in; immediate ones go out
        // within this call.
        if (!immediate)
        {
            this.outgoingMessages.Enqueue(message);
            Debug.Log("sent " + message.Length + " bytes");
        }
        else
        {
            client.SessionSend(message);
            Debug.Log("sent NOW " + message.Length + " bytes");
        }
    }
    #endregion
}
