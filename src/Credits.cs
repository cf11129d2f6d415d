using UnityEngine;

/// <summary>
/// Credits screen; all behaviour comes from the IScreen base.
/// </summary>
public class Credits : IScreen {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	

}
