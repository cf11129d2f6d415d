using UnityEngine;

/// <summary>
/// Development settings set in the scene: the game server's address.
/// </summary>
public class Dev : MonoBehaviour
{
	public static Dev instance;

	public string GAME_SERVER_HOST;

	void Awake()
	{
		instance = this;
	}
}
