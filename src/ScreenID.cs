/// <summary>
/// Identifies screens for Game.SetNextScreen, which matches it against each screen's id; start is
/// requested first at launch, and undef is zero.
/// </summary>
public enum ScreenID
{
    undef = 0,
    mainmenu = 1,
    credits = 2,
    start = 3,
    SoloGameLevels = 4,
    PlaySoloLevel = 5,
    SoloResultScreen = 6,
    TimeAttackGame = 7,
    FreeGame = 8,
    FreeGameMenu = 9,
    options = 10,
    multiplayer = 11,
    multiplayerGame = 12,
    multiplayerLadder = 13,
    multiplayerMatch = 14,
    multiplayerPlay = 15,
    multiplayerChooseMode = 16,
    AchievementMenu = 17,
    Tutorial = 18,
    multiplayerAccountKey = 19,
    multiplayerAccountRecovery = 20,
    multiplayerFirstStart = 21,
    multiplayerDifficulty=22
}
