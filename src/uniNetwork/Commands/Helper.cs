/*
 * Maps each command type byte to the class that CommandHandler.ParseMessage instantiates for it;
 * inside uniNetwork.Commands, the name Helper refers to this class. The static constructor fills
 * the table before its first use. A type missing from the table makes ParseMessage drop the rest
 * of its message, and each listed class needs a parameterless constructor.
 */
using UnityEngine;
using System.Collections;
using DarkstarSharp;
using uniNetwork;
using System.Collections.Generic;

namespace uniNetwork.Commands
{
    public static class Helper
    {
        #region static functions
        private static Dictionary<CommandType, System.Type> commandTable;

        public static IDictionary<CommandType, System.Type> CommandTable
        {
            get
            {
                return Helper.commandTable;
            }
        }
        #endregion

        static Helper()
        {
            Helper.commandTable = new Dictionary<CommandType, System.Type>()
            {
                {CommandType.AccountData, typeof(AccountData) },
                {CommandType.PlayerInfo, typeof(PlayerInfo) },
                {CommandType.MatchInfo, typeof(MatchInfo) },
                {CommandType.RoundUpdate, typeof(RoundUpdate) },
                {CommandType.FriendList, typeof(FriendList) },
                {CommandType.FriendInfo, typeof(FriendInfo) },
                {CommandType.Highscore, typeof(Highscore) },
                {CommandType.ServerResponse, typeof(ServerResponse) },
            };
        }
    }
}
