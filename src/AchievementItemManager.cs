using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the achievements menu: title, description, progress and the completed mark.
/// </summary>
public class AchievementItemManager : MonoBehaviour
{
	public Text Title;
	public Text Description;
	public Text Progress;
	public GameObject CompletedMark;

	public void Init(AchievementManager.Achievement ach)
	{
		Title.text = LocaManager.GetString(ach.TitleLocaId);
		Description.text = LocaManager.GetString(ach.DescriptionLocaId);
		Progress.text = ach.GetCurrentValue() + " / " + ach.GetRange();
		CompletedMark.SetActive(ach.Completed);
	}
}
