// Stand-in for the Darkstar socket client library's listeners, credentials and channels (DarkstarSharp), for running the game's scripts without Unity.
namespace DarkstarSharp
{
    /// <summary>
    /// The client's callbacks. They come on the client's reading thread, one at a time.
    /// </summary>
    public interface SimpleClientListener
    {
        PasswordAuthentication GetPasswordAuthentication();
        void LoggedIn(byte[] reconnectKey);
        void LoginFailed(string reason);
        void ReceivedMessage(byte[] message);
        void Disconnected(bool graceful, string reason);
        ClientChannelListener JoinedChannel(ClientChannel channel);
    }

    public interface ClientChannelListener
    {
        void ReceivedMessage(ClientChannel channel, byte[] message);
        void LeftChannel(ClientChannel channel);
    }

    public class PasswordAuthentication
    {
        public string Name { get; private set; }
        public string Password { get; private set; }

        public PasswordAuthentication(string name, string password)
        {
            Name = name;
            Password = password;
        }
    }

    /// <summary>
    /// A channel that the server joined this session to.
    /// </summary>
    public class ClientChannel
    {
        readonly SimpleClient client;
        internal readonly int id;
        internal ClientChannelListener listener;

        public string Name { get; private set; }

        internal ClientChannel(SimpleClient client, int id, string name)
        {
            this.client = client;
            this.id = id;
            Name = name;
        }

        public void Send(byte[] message)
        {
            client.SendChannelMessage(id, message);
        }
    }
}

namespace DarkstarSharp.KeyValueExchanger
{
    // The game imports this namespace and uses none of its members.
    internal static class NamespaceMarker
    {
    }
}
