using UnityEngine;
using System.Collections;

/// <summary>
/// Test scene.
/// Will automatically switch into TestScene
/// </summary>
public class Test2 : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine( replace() );
	}


	IEnumerator replace() {
		// The two seconds are scaled game time, so a zero timeScale delays the load.
		yield return new WaitForSeconds( 2.0f );

		Application.LoadLevel( "TestScene" );
	}
}
