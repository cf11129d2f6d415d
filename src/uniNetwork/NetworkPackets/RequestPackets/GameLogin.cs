using UnityEngine;

namespace uniNetwork.NetworkPackets.RequestPackets
{
    /// <summary>
    /// Logs this device in. The server knows an account by its device id; a device without one
    /// gets userID 0 and stays on the join form.
    /// </summary>
    public class GameLogin : Singleton<GameLogin>
    {
        /// <summary>
        /// Made once per install and kept in the prefs.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                if (!PlayerPrefs.HasKey("DeviceId"))
                    PlayerPrefs.SetString("DeviceId", System.Guid.NewGuid().ToString());
                return PlayerPrefs.GetString("DeviceId");
            }
        }

        public void GameLoginReq()
        {
            PacketKeyAuthReq req = new PacketKeyAuthReq();
            req.uuid = DeviceId;
            HttpRequest.Instance.Send(PacketPath.GameLogin, "GET", null, JsonUtility.ToJson(req));
        }
    }
}
