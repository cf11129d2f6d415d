/// <summary>
/// Game modes: solo, solo time attack, free and multiplayer play.
/// </summary>
public enum GameMode
{
    SoloGame = 0,
    TimeAttackSolo = 1,
    FreeGame = 2,   
    Multiplayer = 3
}
