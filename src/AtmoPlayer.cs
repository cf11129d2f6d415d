using UnityEngine;

/// <summary>
/// The atmosphere sound player (Game.atmoPlayer).
/// </summary>
public class AtmoPlayer : MonoBehaviour
{
}
