namespace uniNetwork.NetworkPackets
{
    /// <summary>
    /// The game server's path for each packet. The senders send to them and PacketDispatcher
    /// listens on them, so a path must not end in the host's slash.
    /// </summary>
    public static class PacketPath
    {
        public const string GameLogin = "/login";
        public const string UserNameCheck = "/namecheck";
        public const string GameJoin = "/join";
        public const string NewGame = "/newgame";
        public const string MatchList = "/matchlist";
        public const string MatchComplete = "/matchcomplete";
        public const string MatchReward = "/matchreward";
        public const string Rank = "/rank";
    }
}
