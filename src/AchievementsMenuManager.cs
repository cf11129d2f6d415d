/*
 * Rebuilds the achievements screen each time it is shown: old item objects under the container are
 * destroyed, then one prefab instance is created, parented and initialized for each active
 * achievement.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsMenuManager : IScreen
{
	public AchievementManager AchievementMgr;
	public AchievementItemManager AchPrefab;
	public Transform AchievementItemContainer;


	public override void Show()
	{
		base.Show();

		// remove prev ach items
		foreach(Transform obj in AchievementItemContainer)
		{
			Destroy(obj.gameObject);
		}

		// add AchItems
		List<AchievementManager.Achievement> achs = AchievementMgr.GetActiveAchievements();
		foreach (AchievementManager.Achievement ach in achs)
		{
			var achItem = Instantiate(AchPrefab);
			achItem.transform.SetParent(AchievementItemContainer, false);
			achItem.Init(ach);
		}
	}
}
