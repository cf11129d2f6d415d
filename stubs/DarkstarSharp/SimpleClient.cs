// Stand-in for the Darkstar socket client library's SimpleClient (DarkstarSharp), for running the game's scripts without Unity.
//
// Wire framing (spoken by this client and by stubs/SocketServer), over one TCP connection:
//   frame   = length (4-byte big-endian int: the bytes that follow it) + opcode (1 byte) + payload
//   string  = 2-byte big-endian byte count + UTF-8 bytes (MessageFilter.WriteSgsString)
//   int     = 4-byte big-endian; "bytes" = the rest of the frame
//   1 LOGIN_REQUEST    client -> server   name string, password string
//   2 LOGIN_SUCCESS    server -> client   reconnect key bytes
//   3 LOGIN_FAILURE    server -> client   reason string; the server then closes the connection
//   4 SESSION_MESSAGE  both ways          message bytes
//   5 LOGOUT_REQUEST   client -> server   (empty)
//   6 LOGOUT_SUCCESS   server -> client   (empty); the server then closes the connection
//   7 CHANNEL_JOIN     server -> client   channel name string, channel id int
//   8 CHANNEL_LEAVE    server -> client   channel id int
//   9 CHANNEL_MESSAGE  both ways          channel id int, message bytes
//
// The server runs on this machine: login dials the host in the environment variable DARKSTAR_HOST
// (default 127.0.0.1), never the host it is given, and the port in DARKSTAR_PORT if that is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace DarkstarSharp
{
    public class SimpleClient
    {
        internal const byte LOGIN_REQUEST = 1, LOGIN_SUCCESS = 2, LOGIN_FAILURE = 3, SESSION_MESSAGE = 4,
            LOGOUT_REQUEST = 5, LOGOUT_SUCCESS = 6, CHANNEL_JOIN = 7, CHANNEL_LEAVE = 8, CHANNEL_MESSAGE = 9;

        readonly SimpleClientListener listener;
        readonly object sendLock = new object();
        TcpClient connection;
        BinaryWriter writer;
        volatile bool forcedLogout;

        public SimpleClient(SimpleClientListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Connects and logs in with the listener's credentials on a reading thread of its own,
        /// which then makes every listener call. A connection that fails reports Disconnected.
        /// </summary>
        public void login(string host, int port)
        {
            string hostSetting = Environment.GetEnvironmentVariable("DARKSTAR_HOST");
            string portSetting = Environment.GetEnvironmentVariable("DARKSTAR_PORT");
            string address = string.IsNullOrEmpty(hostSetting) ? "127.0.0.1" : hostSetting;
            if (!string.IsNullOrEmpty(portSetting))
                port = int.Parse(portSetting);

            TcpClient newConnection = new TcpClient();
            lock (sendLock)
            {
                if (connection != null)
                    connection.Close();
                connection = newConnection;
                writer = null;
                forcedLogout = false;
            }

            Thread reader = new Thread(() => Run(newConnection, address, port));
            reader.IsBackground = true;
            reader.Name = "DarkstarSharp reader";
            reader.Start();
        }

        public void SessionSend(byte[] message)
        {
            SendFrame(SESSION_MESSAGE, message);
        }

        /// <summary>
        /// force closes the connection at once; otherwise the server confirms the logout first.
        /// Disconnected follows either way.
        /// </summary>
        public void Logout(bool force)
        {
            if (!force)
            {
                SendFrame(LOGOUT_REQUEST, new byte[0]);
                return;
            }

            lock (sendLock)
            {
                forcedLogout = true;
                if (connection != null)
                    connection.Close();
            }
        }

        internal void SendChannelMessage(int channelId, byte[] message)
        {
            MemoryStream payload = new MemoryStream();
            BinaryWriter payloadWriter = new BinaryWriter(payload);
            MessageFilter.WriteInt(payloadWriter, channelId);
            payloadWriter.Write(message);
            SendFrame(CHANNEL_MESSAGE, payload.ToArray());
        }

        void SendFrame(byte opcode, byte[] payload)
        {
            lock (sendLock)
            {
                if (writer == null)
                    throw new InvalidOperationException("SimpleClient: not connected");
                MessageFilter.WriteInt(writer, payload.Length + 1);
                writer.Write(opcode);
                writer.Write(payload);
                writer.Flush();
            }
        }

        void Run(TcpClient myConnection, string address, int port)
        {
            bool graceful = false;
            string reason;
            try
            {
                myConnection.Connect(address, port);
                NetworkStream stream = myConnection.GetStream();
                lock (sendLock)
                {
                    if (connection == myConnection)
                        writer = new BinaryWriter(stream);
                }

                PasswordAuthentication authentication = listener.GetPasswordAuthentication();
                MemoryStream login = new MemoryStream();
                BinaryWriter loginWriter = new BinaryWriter(login);
                MessageFilter.WriteSgsString(loginWriter, authentication.Name);
                MessageFilter.WriteSgsString(loginWriter, authentication.Password);
                SendFrame(LOGIN_REQUEST, login.ToArray());

                BinaryReader reader = new BinaryReader(stream);
                Dictionary<int, ClientChannel> channels = new Dictionary<int, ClientChannel>();
                while (true)
                {
                    int length = MessageFilter.ReadInt(reader);
                    byte opcode = reader.ReadByte();
                    byte[] payload = reader.ReadBytes(length - 1);
                    if (payload.Length < length - 1)
                        throw new EndOfStreamException("connection closed by the server");
                    BinaryReader payloadReader = new BinaryReader(new MemoryStream(payload));

                    if (opcode == LOGIN_SUCCESS)
                    {
                        listener.LoggedIn(payload);
                    }
                    else if (opcode == LOGIN_FAILURE)
                    {
                        myConnection.Close();
                        listener.LoginFailed(MessageFilter.ReadSgsString(payloadReader));
                        return;
                    }
                    else if (opcode == SESSION_MESSAGE)
                    {
                        listener.ReceivedMessage(payload);
                    }
                    else if (opcode == LOGOUT_SUCCESS)
                    {
                        graceful = true;
                        break;
                    }
                    else if (opcode == CHANNEL_JOIN)
                    {
                        string name = MessageFilter.ReadSgsString(payloadReader);
                        ClientChannel channel = new ClientChannel(this, MessageFilter.ReadInt(payloadReader), name);
                        channels[channel.id] = channel;
                        channel.listener = listener.JoinedChannel(channel);
                    }
                    else if (opcode == CHANNEL_LEAVE)
                    {
                        ClientChannel channel = channels[MessageFilter.ReadInt(payloadReader)];
                        channels.Remove(channel.id);
                        channel.listener.LeftChannel(channel);
                    }
                    else if (opcode == CHANNEL_MESSAGE)
                    {
                        ClientChannel channel = channels[MessageFilter.ReadInt(payloadReader)];
                        channel.listener.ReceivedMessage(channel, payloadReader.ReadBytes(payload.Length - 4));
                    }
                }
                reason = "logged out";
            }
            catch (Exception e)
            {
                reason = forcedLogout ? "logged out (forced)" : e.Message;
            }

            myConnection.Close();
            // A login that has replaced this connection takes over the listener.
            if (connection == myConnection)
                listener.Disconnected(graceful, reason);
        }
    }
}
