/*
 * Hashes a fixed test user name and password at start and shows the result on screen.
 */
using System.Security.Cryptography;

using uniNetwork;
using UnityEngine;


public class NetTest : MonoBehaviour
{
	string hashedPW;

	// Use this for initialization
	void Start ()
	{
		hashedPW = NetworkTools.HashPassword("Testuser","123456");
	}

	void OnGUI()
	{
		GUILayout.Label(string.Format("HASH:\n{0}", hashedPW));
	}

}
