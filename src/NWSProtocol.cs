using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The key field identifies the packet type to the backend.
/// </summary>
[System.Serializable]
public class PacketKey_
{
	public int key;
}

[System.Serializable]
public class PacketKeyAuthReq
{
	public int key = 1;
	
	public string name; // Login ID
    public string uuid; // Device ID
    public int imageID; // profile image, kept by a join
}

[System.Serializable]
public class PacketKeyAuthRes
{
	/// <summary>
	/// Response keys are fixed by the backend. NewGameRes uses 4 as well, so the key alone does not
	/// tell these two packets apart.
	/// </summary>
	public int key = 4;
	
    public int userID;
    public string userName;
    public int totalGemCount;
	public int rank;

    /// <summary>
    /// The result is true for a new account and false for an existing one. An error also gives
    /// true.
    /// </summary>
    public bool result; // 새로 계정이 생성된 경우 true, 기존 계정으로 로긴한 경우 false, 에러가 발생한 경우 true
}

[System.Serializable]
public class NewGameReq
{
	public int key = 3;
	
    /// <summary>
    /// Allowed range is 1 to 5.
    /// </summary>
    public int level; // 1~5
}

[System.Serializable]
public class MatchInformation
{
    /// <summary>
    /// Same four tile fields as RoundUpdate sends over the binary channel.
    /// </summary>
    public int id; // tile ID
    public int xpos; // x position
    public int ypos; // y position
    public int lId; // initial layout ID
}

[System.Serializable]
public class NewGameRes
{
	public int key = 4;
	
    public int tileCount;
    public int matchID;
    public List<MatchInformation> matchInformations; // 퍼즐 타일 정보
    public bool result;
}

[System.Serializable]
public class MatchListReq
{
	public int key = 5;
}

[System.Serializable]
public class MatchListItem
{
    public int id; // match ID
    public int level; // 1~5
    public int winnerID;
    public float myTime;
    public int myImageID; // 나의 이미지 비트맵 리소스 ID
    public float opponentTime;
    public string opponentName;
    public int opponentImageID;
}

[System.Serializable]
public class MatchListRes
{
	public int key = 6;
	
    public List<MatchListItem> matches; // 매칭된 경기 리스트
    public bool result;
}

[System.Serializable]
public class MatchCompleteReq
{
	public int key = 7;
	
    public bool forcedDefeat; // 매치의 주체가 패배 선언하는 경우 true
    public int matchID;
}

[System.Serializable]
public class MatchCompleteRes
{
	public int key = 8;
	
    public bool result;
}

[System.Serializable]
public class MatchRewardReq
{
	public int key = 9;
	
    public int matchID;
}

[System.Serializable]
public class MatchRewardRes
{
	public int key = 10;
	
    public int totalGemCount;
    public float time;
	public int rank;

    public bool result;
}

[System.Serializable]
public class RankReq
{
	public int key = 11;
	
    /// <summary>
    /// Pages start at 1, with 10 rankers per page.
    /// </summary>
    public int page; // 페이지 번호, 1~, 페이지당 10명의 랭커
}

[System.Serializable]
public class RankListItem
{
    public int rank; // 유저 랭크번호
    public string name; // 유저명
    public int score; // 퍼즐점수
}

[System.Serializable]
public class RankRes
{
	public int key = 12;
	
    public List<RankListItem> ranks;
    public int currentPageTopRanker;

    public bool result;
}
