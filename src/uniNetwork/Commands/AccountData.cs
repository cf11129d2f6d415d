/*
 * Carries account messages in both directions: a result ID, a name, a password hash, a key and an
 * icon. Process records the result in NetworkTools.LastOpResult, which the menu's wait coroutines
 * poll, and then acts on it. A server request for account data or for the key is answered with a
 * new AccountData, and the other results update the stored credentials.
 */
using UnityEngine;
using System.IO;
using DarkstarSharp;

namespace uniNetwork.Commands
{
    public class AccountData : BaseIO
    {
        OperationResult.ID result;
        string name;
        string pwHash;
        string key;
        int icon;

        public AccountData() : base(CommandType.AccountData)
        {
            this.result = OperationResult.ID.None;
        }

        /// <summary>
        /// Field order must match Write: an int result, three length-prefixed strings, then an int
        /// icon.
        /// </summary>
        protected override void Read(BinaryReader binaryReader)
        {
            this.result = (OperationResult.ID)MessageFilter.ReadInt(binaryReader);
            this.name = ReadString(binaryReader);
            this.pwHash = ReadString(binaryReader);
            this.key = ReadString(binaryReader);
            this.icon = MessageFilter.ReadInt(binaryReader);
        }

        protected override void Write(BinaryWriter binaryWriter)
        {
            MessageFilter.WriteInt(binaryWriter, (int)this.result);
            WriteString(binaryWriter, this.name);
            WriteString(binaryWriter, this.pwHash);
            WriteString(binaryWriter, this.key);
            MessageFilter.WriteInt(binaryWriter, this.icon);
        }

        public override void Process()
        {
            Debug.Log("UserInfo: " + this.result);

            NetworkTools.LastOpResult = this.result;

            switch(this.result)
            {
                // None and Login_KeyRecovery are requests; Failed and any other value only set
                // LastOpResult.
                case OperationResult.ID.None: // account data request from server
                    CreateAccount();
                    break;

                case OperationResult.ID.Login_KeyRecovery: // key request from server
                    SendKey();
                    break;

                case OperationResult.ID.Login_Credentials:
                    NetworkTools.StoreUserCredentials(this.name, this.pwHash, this.icon);
                    NetworkTools.SetUserCredentialsValid(true);
                    break;

                case OperationResult.ID.CreateAccount_Success:                                        
                    // Also passes on the key received from the server.
                    NetworkTools.SetUserCredentialsValid(true, this.key);
                    break;

                case OperationResult.ID.CreateAccount_NameTaken:
                    NetworkTools.ClearUserCredentials();
                    NetworkTools.SetUserCredentialsValid(false);
                    break;

                case OperationResult.ID.CreateAccount_Recovered:
                    NetworkTools.SetUserCredentialsValid(true);
                    break;
            }
        }

        void CreateAccount()
        {
            // Resetting to None keeps a waiting menu polling until the server's actual result
            // arrives.
            NetworkTools.LastOpResult = OperationResult.ID.None;
            
            AccountData accData = new AccountData();
            // The reply is tagged Login_Credentials and carries the stored name, hash and icon.
            accData.result = OperationResult.ID.Login_Credentials;

            // With no stored credentials, nothing is sent.
            if(!NetworkTools.LoadUserCredentials(out accData.name, out accData.pwHash, out accData.icon))
            {
                return;
            }
            NetworkTools.Send(accData);
        }

        void SendKey()
        {
            NetworkTools.LastOpResult = OperationResult.ID.None;

            string key = NetworkTools.GetUserKey();

            // Without a stored key, nothing is sent.
            if(string.IsNullOrEmpty(key))
            {
                return;
            }
            AccountData accData = new AccountData();
            accData.result = OperationResult.ID.Login_KeyRecovery;
            accData.key = key;
            NetworkTools.Send(accData);
        }
    }
}
