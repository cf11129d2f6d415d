using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the text fields for one ranking row; filled in by other code.
/// </summary>
public class RankItem : MonoBehaviour
{

    public Text Rank;
    public Text Name;
    public Text Score;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
