/*
 * Routes channel traffic between network channels and in-game receivers, keyed by a base channel
 * name. OnChannelJoin, reached from Client when a channel is joined, and Connect, called by game
 * code, each find or create the same ChannelListener for a name and fill in its channel or
 * receiver side, so either call may come first. Update then runs every listener's Process each
 * frame, and one lock on the dictionary guards all of these steps.
 */
using UnityEngine;
using DarkstarSharp;
using uniNetwork;
using System.Collections.Generic;

public class ChannelManager : MonoBehaviour
{
    #region static stuff
    /// <summary>
    /// OnChannelJoin strips any '#' suffix from the channel name before using it as a key, so
    /// Connect and Disconnect must be given the bare name.
    /// </summary>
    private Dictionary<string, ChannelListener> channelListener;

    private static ChannelManager singleton;
    /// <summary>
    /// Client.JoinedChannel reads this, so a ChannelManager must have run Awake before any channel
    /// is joined.
    /// </summary>
    public static ChannelManager Instance { get { return singleton; } }
    #endregion

    #region monobehaviour
    void Awake()
    {
        this.channelListener = new Dictionary<string, ChannelListener>();
        singleton = this;
    }

    void OnDestroy()
    {
        singleton = null;
    }
    #endregion

    #region static functions
    public ClientChannelListener OnChannelJoin(ClientChannel channel)
    {
        ChannelListener listener = null;

        lock (channelListener)
        {
            string channelName = channel.Name;
            // Only the part before the last '#' names the listener: "lobby#7" and "lobby#8" both
            // map to the key "lobby".
            int idx = channelName.LastIndexOf('#');
            if (idx != -1)
            {
                channelName = channelName.Substring(0, idx);
            }

            if (!this.channelListener.TryGetValue(channelName, out listener))
            {
                listener = new ChannelListener();
                this.channelListener.Add(channelName, listener);
            }

            listener.Channel = channel;

            Debug.Log("Connected '" + channelName + "' to channel (" + channel.Name + ")");
        }

        return listener;
    }
    
    public IChannelSender Connect(string name, IChannelReceiver receiver)
    {
        ChannelListener listener = null;

        lock (channelListener)
        {
            if (!this.channelListener.TryGetValue(name, out listener))
            {
                listener = new ChannelListener();
                this.channelListener.Add(name, listener);
            }

            listener.Receiver = receiver;

            Debug.Log("Attached '" + name + "' to receiver");
        }

        return listener;
    }

    public void Disconnect(string name)
    {
        ChannelListener listener = null;

        lock(channelListener)
        {
            if (!this.channelListener.TryGetValue(name, out listener))
            {
                return;
            }

            // The entry and its channel stay in place, so a later Connect with the same name
            // reattaches; incoming messages that arrive meanwhile are dropped by Process.
            listener.Receiver = null;
        }
    }

    void Update()
    {
        if (this.channelListener == null)
            return;

        lock (channelListener)
        {
            foreach (var pair in channelListener)
            {
                pair.Value.Process();
            }
        }
    }
    #endregion
}
