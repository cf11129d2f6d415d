/// <summary>
/// Selects the clip in Game.PlaySound; jingle and music have no matching case there and play
/// nothing.
/// </summary>
public enum SoundType
{
    button = 0,
    dice = 1,
    timeout1 = 2,
    timeout2 = 3,
    timeStart = 4,
    jingle = 5,
    music = 6,
    puzzleCompletion = 7,
    gem = 8,
    tileRotate = 9,
    tileFlip = 10,
    tilePlace= 11,
    timeRunningOut=12,
    timeBonus=13,
    taPoints=14,
    countDown=15,
    perfectLvlComplete=16,
    AchievementSound=17,
    levelLost=18,
    lvlSelectionSwipe=19
}
