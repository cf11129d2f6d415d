/*
 * Buffers one channel's traffic in both directions between the network callbacks and
 * ChannelManager.Update. Messages from the channel and from Send are queued, and Process, run by
 * ChannelManager each frame under its lock, hands the incoming ones to Receiver and sends the
 * outgoing ones on Channel.
 */
using UnityEngine;
using System.Collections;
using DarkstarSharp;
using System.Collections.Generic;

namespace uniNetwork
{
    public class ChannelListener : ClientChannelListener, IChannelSender
    {
        #region members
        private Queue<byte[]> incoming;
        private Queue<byte[]> outgoing;
        #endregion

        #region properties
        public ClientChannel Channel { private get; set; }
        public IChannelReceiver Receiver { private get; set; }
        #endregion

        #region functions
        public ChannelListener()
        {
            this.incoming = new Queue<byte[]>();
            this.outgoing = new Queue<byte[]>();
        }

        public void Process()
        {
            while(incoming.Count > 0)
            {
                byte[] message = incoming.Dequeue();

                // With no receiver attached the message is still dequeued, so it is dropped rather
                // than kept.
                if (Receiver != null)
                {
                    Receiver.OnReceive(message);
                }
            }

            while(outgoing.Count > 0)
            {
                byte[] message = outgoing.Dequeue();

                // Without a channel, outgoing messages are dropped as well.
                if (Channel != null)
                {
                    Channel.Send(message);
                }
            }
        }
        #endregion

        #region Channel Receiver
        void ClientChannelListener.ReceivedMessage(ClientChannel channel, byte[] message)
        {
            this.incoming.Enqueue(message);
        }

        void ClientChannelListener.LeftChannel(ClientChannel channel)
        {
            // Leaving notifies and detaches the receiver; Channel stays set.
            if (Receiver != null)
            {
                Receiver.OnDisconnect();
                Receiver = null;
            }
        }
        #endregion

        #region Channel Sender
        void IChannelSender.Send(byte[] message)
        {
            outgoing.Enqueue(message);
        }
        #endregion
    }
}
