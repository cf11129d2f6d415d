using UnityEngine;

/// <summary>
/// Receives the clicks of radio buttons and toggles as their id strings.
/// </summary>
public class IClickReciever : MonoBehaviour
{
	public virtual void OnClick(string _id)
	{
	}
}
