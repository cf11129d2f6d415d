/*
 * Holds a user's id, fixed at construction, plus profile fields that stay unset, with IsValid
 * false, until SetProfile fills them together.
 */
using UnityEngine;

public class ProfileData {
	public readonly int UserId;

	public ProfileData(int id) {
		UserId = id;
		IsValid = false;
	}

	public void SetProfile(string userName, int icon, int rank) {
		UserName = userName;
		Rank = rank;
		Icon = icon;
		IsValid = true;
	}

	public bool IsValid {get; private set; }
	public string UserName {get; private set; }
	public int Rank { get; private set; }
	public int Icon { get; private set; }
}
