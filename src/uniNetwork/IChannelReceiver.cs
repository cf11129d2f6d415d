/*
 * Callbacks for a channel: each received message as bytes, and disconnection.
 */
namespace uniNetwork
{
    public interface IChannelReceiver
    {
        void OnReceive(byte[] message);

        void OnDisconnect();
    }
}
