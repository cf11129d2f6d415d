/*
 * Sends one byte-array message over a channel.
 */
namespace uniNetwork
{
    public interface IChannelSender
    {
        void Send(byte[] message);
    }
}
