/*
 * Holds the current user's id, name, total gem count and rank.
 */
using UnityEngine;

public class UserController : Singleton<UserController>
{
	// public for save system
	public int UserID { get; set; }
	public string UserName { get; set; }
	public int TotalGemCount { get; set; }
	public int Rank { get; set; }
}
