/*
 * Static helpers for account handling and the multiplayer connection. Credentials, a validity flag
 * and a user key live in PlayerPrefs, and HashPassword derives a PBKDF2 hash using a salt made
 * from the user name. Login, CreateAccount and RecoverAccount each drop any existing client, build
 * a fresh Client on a persistent GameObject and start a login; after that, state changes update
 * ClientState and IsBusy. Send and SendNow hand a command's bytes to that client, and received
 * commands report through Multiplayer.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Net.Sockets;

using uniNetwork.Commands;
using UnityEngine;


namespace uniNetwork
{
    internal static class NetworkTools
    {
        private static OperationResult.ID lastOpResult = OperationResult.ID.None;
        /// <summary>
        /// Read-once: getting the value resets it to None, so a second read straight after returns
        /// None.
        /// </summary>
        public static OperationResult.ID LastOpResult
        {
            get
            {
                OperationResult.ID ret = lastOpResult;
                lastOpResult = OperationResult.ID.None;
                return ret;
            }
            set { lastOpResult = value; }
        }

        private const int SALT_SIZE = 16;
        private const int HASH_SIZE = 20;
        /// <summary>
        /// 36 bytes in all, which Base64 turns into a 48-character string.
        /// </summary>
        private const int TOTAL_SIZE = SALT_SIZE + HASH_SIZE;
        private const int NUM_ITERATIONS = 10000;

        public static void Log(string fmt, params System.Object[] args)
        {

            Debug.Log(string.Format(fmt, args));
        }

        /// <summary>
        /// Returns false if either the username or the password is missing; the out values are set
        /// either way, empty when absent, and icon defaults to 0.
        /// </summary>
        public static bool LoadUserCredentials(out string username, out string password, out int icon)
        {
            username = PlayerPrefs.GetString("username", string.Empty);
            password = PlayerPrefs.GetString("password", string.Empty);
            icon = PlayerPrefs.GetInt("icon", 0);

            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return false;
            }

            return true;
        }

        public static bool LoadUserCredentials(out string username, out string password)
        {
            username = PlayerPrefs.GetString("username", string.Empty);
            password = PlayerPrefs.GetString("password", string.Empty);

            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does not store a password; the overload below also stores the password hash.
        /// </summary>
        public static void StoreUserCredentials(string username, int icon)
        {
            PlayerPrefs.SetString("username", username);
            PlayerPrefs.SetInt("icon", icon);
        }

        public static void StoreUserCredentials(string username, string passwordHash, int icon)
        {
            StoreUserCredentials(username, icon);
            PlayerPrefs.SetString("password", passwordHash);
        }

        public static void SetUserCredentialsValid(bool valid)
        {
            PlayerPrefs.SetInt("userSet", valid ? 1 : 0);
        }

        /// <summary>
        /// A null key deletes the stored key, so GetUserKey then returns null.
        /// </summary>
        public static void SetUserCredentialsValid(bool valid, string key)
        {
            PlayerPrefs.SetInt("userSet", valid ? 1 : 0);

            if (key != null)
            {
                PlayerPrefs.SetString("userKey", key);
            }
            else { 
                 PlayerPrefs.DeleteKey("userKey");
            }
        }

        public static string GetUserKey()
        {
            return PlayerPrefs.GetString("userKey", null);
            
        }

        public static bool AreUserCredentialsValid()
        {
            return PlayerPrefs.GetInt("userSet", 0) == 1;
        }

        /// <summary>
        /// Removes only the username and password; icon, the validity flag and the user key stay.
        /// </summary>
        public static void ClearUserCredentials()
        {
            PlayerPrefs.DeleteKey("username");
            PlayerPrefs.DeleteKey("password");
        }

        /// <summary>
        /// The salt comes only from the user name, so the same name and password always give the
        /// same hash string.
        /// </summary>
        private static Byte[] GetSalt(string username)
        {
            Byte[] nameBytes = Encoding.UTF8.GetBytes(username);
            Byte[] saltBytes;
            // A name longer than 16 bytes is cut to its first 16. A shorter one is padded by
            // repeating its bytes, so an 8-byte name fills positions 8-15 with bytes 0-7 again. An
            // empty name makes i % 0 throw DivideByZeroException.
            if (nameBytes.Length == SALT_SIZE)
            {
                saltBytes = nameBytes;
            }
            else
            {
                saltBytes = new Byte[SALT_SIZE];
                int numCopy = Mathf.Min(SALT_SIZE, nameBytes.Length);
                Array.Copy(nameBytes, saltBytes, numCopy);
                for (int i = numCopy; i < SALT_SIZE; i++)
                {
                    saltBytes[i] = nameBytes[i % nameBytes.Length];
                }
            }

            // scramble it a little bit
            int a = 0, b = saltBytes.Length - 1;
            // XORs each byte with its mirror in place, so later steps use bytes that have already
            // changed: position 8 takes byte 7 after byte 7 was changed using byte 8.
            while (a < saltBytes.Length)
            {
                saltBytes[a] = (Byte)(saltBytes[a] ^ saltBytes[b]);
                ++a;
                --b;
            }

            return saltBytes;
        }

        public static string HashPassword(string username, string clearData)
        {
            Byte[] saltBytes = GetSalt(username);

            // Rfc2898DeriveBytes with this constructor is PBKDF2 with HMAC-SHA1; here it runs
            // 10,000 iterations and yields the 20-byte hash.
            DeriveBytes rfc = new Rfc2898DeriveBytes(clearData, saltBytes, NUM_ITERATIONS);
            Byte[] hashBytes = rfc.GetBytes(HASH_SIZE);

            // The output holds the salt in bytes 0-15, followed by the hash in bytes 16-35.
            Byte[] hashPlusSalt = new Byte[TOTAL_SIZE];
            Array.Copy(saltBytes, 0, hashPlusSalt, 0, SALT_SIZE);
            Array.Copy(hashBytes, 0, hashPlusSalt, SALT_SIZE, HASH_SIZE);

            string base64Hash = Convert.ToBase64String(hashPlusSalt);

            Log("Hash computed for {0}", username);

            return base64Hash;
        }

        #region NWS protocol wrapper methods

        public static Client.State ClientState
        {
            get { return clientState; }
        }

        public static bool IsOnline
        {
           // Needs both a live client and the Online state; after Disconnect the client is null,
           // so this is false even though clientState is not updated.
           get { return theClient != null && clientState == Client.State.Online; }
        }

        public static bool IsBusy
        {
           get;
           private set;
        }

        public static IMultiplayer Multiplayer {
           get; set;
        }
        
        /// <summary>
        /// Uses the stored credentials: the literal createAccount goes in the user-name slot and
        /// the stored user name goes in the password slot. Returns false without touching the
        /// connection if nothing is stored.
        /// </summary>
        public static bool CreateAccount() {
           string username;
           string password;
           if (!LoadUserCredentials(out username, out password)){
              return false;
           }
           Log("Create account for {0}", username);
           if (theClient != null)
           {
              Disconnect();
           }
           CreateClient();
           theClient.Login("createAccount", username);
           return true;
        }

        public static bool RecoverAccount(string key)
        {
            Log("Recover account {0}", key);
            if (theClient != null)
            {
                Disconnect();
            }
            CreateClient();
            // The recovery key is passed where a password goes.
            theClient.Login("recoverAccount", key);
            
            return true;
        }

        public static bool Login()
        {
            string username;
            string password;
            if (!LoadUserCredentials(out username, out password))
            {
                return false;
            }

            Log("Login as {0}", username);
            if (theClient != null)
            {
                Disconnect();
            }

            CreateClient();
            // The password sent is whatever was stored under password, which the three-argument
            // StoreUserCredentials fills with a hash.
            theClient.Login(username, password);
            return true;
        }

        public static void Disconnect()
        {
            if (theClient == null)
            {
                return;
            }
            // Unhooked before disconnecting, so states raised by the disconnect no longer reach
            // clientState or IsBusy.
            theClient.OnStateChange -= OnClientStateChanged;
            theClient.Disconnect(true);
            theClient = null;
            Log("Disconnected");
        }

        private static Client theClient;
        private static Client.State clientState;
        private static Client.StateChange bc = null;

        private static void CreateClient()
        {
            GameObject go = new GameObject("_CLIENT");
            go.isStatic = true;
            // Kept across scene loads, so the connection outlives the scene that opened it.
            UnityEngine.Object.DontDestroyOnLoad(go);

            theClient = go.AddComponent<Client>();
			
			// useLocalHost is read here, so it must be set before the client is created in order
			// to pick the local server.
			if(!useLocalHost)
	            theClient.serverAddress = "203.0.113.10";
			else
				theClient.serverAddress = "192.168.178.58";
			
            
            theClient.OnStateChange += OnClientStateChanged;

            // Must have to process channels
            go.AddComponent<ChannelManager>();
        }

        private static void OnClientStateChanged(Client.State state)
        {
            clientState = state;

            // IsBusy is true only while connecting or disconnecting; any state not listed leaves
            // it unchanged.
            switch (clientState)
            {
                case Client.State.None:
                case Client.State.Offline:
                case Client.State.Failed:
                case Client.State.Online:
                    IsBusy = false;
                    break;
                case Client.State.Connecting:
                case Client.State.Disconnecting:
                    IsBusy = true;
                    break;
            }
        }

        /// <summary>
        /// Send and SendNow differ only in the immediate flag. Both need a client from Login,
        /// CreateAccount or RecoverAccount, because theClient.Send is bound before Commit runs and
        /// throws when theClient is null.
        /// </summary>
        public static void Send(Base command)
        {
            command.Commit(theClient.Send, false);
        }

        public static void SendNow(Base command)
        {
            command.Commit(theClient.Send, true);
        }

        #endregion
        public static bool useLocalHost = false;

    }
}
