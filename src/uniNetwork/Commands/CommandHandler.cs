/*
 * Turns received messages into command objects and runs them on the main loop. Client passes each
 * network message to OnMessageReceived, which parses it and queues the commands in message order.
 * Client.Update calls ProcessQueue when NeedsProcessing is true, and ProcessQueue runs each
 * command's Process. One static lock, shared by every instance, guards the queue, and OnDestroy
 * empties it and stops a running ProcessQueue loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

namespace uniNetwork.Commands
{
    public class CommandHandler
    {
        /// <summary>
        /// One stream and one reader are reused for every message instead of being allocated per
        /// message.
        /// </summary>
        private readonly System.IO.MemoryStream memoryStream;
        private readonly System.IO.BinaryReader binaryReader;
        private Queue<Base> commandQueue;
        private volatile bool isProcessing;
        /// <summary>
        /// hasMessages is set on enqueue and recomputed after each ProcessQueue run; together with
        /// isProcessing it lets NeedsProcessing skip idle frames and overlapping runs.
        /// </summary>
        private volatile bool hasMessages;

        private static readonly object locker = new object();

        public CommandHandler()
        {
            this.memoryStream = new System.IO.MemoryStream(16 * 1024);
            this.binaryReader = new System.IO.BinaryReader(memoryStream);
            
            this.commandQueue = new Queue<Base>();

            this.isProcessing = false;
            this.hasMessages = false;

            Debug.Log("created...");
        }

        public void OnDestroy()
        {
            this.isProcessing = false;
            this.hasMessages = false;

            lock(CommandHandler.locker)
            {
                this.commandQueue.Clear();
            }

            Debug.Log("destroyed...");
        }
        
        public void OnMessageReceived(byte[] message)
        {
            // parse the given message
            Base command = ParseMessage(message);
            if (command == null)
            {
                return;
            }

            lock(CommandHandler.locker)
            {
                this.commandQueue.Enqueue(command);
                this.hasMessages = true;
            }
        }

        public bool NeedsProcessing { get { return !this.isProcessing && this.hasMessages; } }

        public void ProcessQueue()
        {
            this.isProcessing = true;

            // Clearing isProcessing, as OnDestroy does, ends the loop after the current command.
            while (this.commandQueue.Count > 0 && this.isProcessing)
            {
                // Each command is caught on its own, so a throwing command is logged and the next
                // one still runs.
                try
                {
                    lock (CommandHandler.locker)
                    {
                        Base command = this.commandQueue.Dequeue();

                        if (command != null)
                            command.Process();
                    }
                }
                catch(Exception e)
                {
                    Debug.LogError(e);
                }
            }

            this.isProcessing = false;
            lock (CommandHandler.locker)
            {
                // Leaves hasMessages set if commands arrived during the run, so the next frame
                // processes them.
                this.hasMessages = this.commandQueue.Count > 0;
            }
        }

        /// <summary>
        /// A message can hold several commands back to back: each one but the last is queued here,
        /// and the last one is returned. An unknown type is logged and ends the message, and a
        /// thrown error returns whatever had been parsed so far.
        /// </summary>
        private Base ParseMessage(byte[] message)
        {
            Base command = null;

            try
            {
                // The message overwrites the stream from the start, and SetLength trims bytes left
                // over from a longer earlier message: after a 300-byte message, a 120-byte one
                // leaves Length at 120.
                this.memoryStream.Seek(0, SeekOrigin.Begin);
                this.memoryStream.Write(message, 0, message.Length);
                this.memoryStream.SetLength(message.Length);
                this.memoryStream.Seek(0, SeekOrigin.Begin);

                // we can read consecutive bufferes from the stream
                while (this.memoryStream.Position != this.memoryStream.Length)
                {
                    // read command type
                    CommandType cmdType = (CommandType)binaryReader.ReadByte();
                    Type implType;
                    if (Helper.CommandTable.TryGetValue(cmdType, out implType))
                    {
                        // The command parsed before this one is queued first.
                        if (command != null)
                        {
                            lock (CommandHandler.locker)
                            {
                                this.commandQueue.Enqueue(command);
                            }
                        }
                        // The type needs a parameterless constructor; the loop relies on its Parse
                        // reading exactly its payload, so that the position lands on the next type
                        // byte.
                        command = (Base)Activator.CreateInstance(implType);
                        if (command != null)
                        {
                            command.Parse(this.binaryReader);
                        }
                        else
                        {
                            Debug.LogWarning("Could not instantiate command type = " + cmdType);
                        }
                    }
                    else
                    {
                        // Its payload cannot be skipped, so the rest of the message is dropped.
                        Debug.LogWarning("No registered command instance for type = " + cmdType);
                        break;
                    }
                }

                // finished command processing

                return command;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            // Reached after an exception, returning the last command created before it, which may
            // be the one whose Parse threw.
            return command;
        }
    }
}
