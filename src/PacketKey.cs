/// <summary>
/// Wire identifiers for client-server packets, paired as requests and responses, with odd request
/// and even response values.
/// </summary>
public enum PacketKey : int
{
	PacketKeyNone = 0,
	PacketKeyAuthReq = 1,
	PacketKeyAuthRes = 2,
	PacketKeyNewGameReq = 3,
	PacketKeyNewGameRes = 4,
	PacketKeyMatchListReq = 5,
	PacketKeyMatchListRes = 6,
	PacketKeyMatchCompleteReq = 7,
	PacketKeyMatchCompleteRes = 8,
	PacketKeyMatchRewardReq = 9,
	PacketKeyMatchRewardRes = 10,
	PacketKeyRankReq = 11,
	PacketKeyRankRes = 12
}
