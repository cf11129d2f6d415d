/*
 * Tracks game achievements grouped under handlers. As Unity deserializes each AchievementHandler,
 * the handler adds itself to a static list. On Start the manager sorts the handlers by index and
 * has each one initialize its achievements, which read their completion from GameState.
 * GetActiveAchievements concatenates every handler's list for the menu. When an achievement's
 * completion turns true, it shows a popup through the static reference set in Awake, plays a sound
 * and saves the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
	public PopupAnimation AchievementNotificationUI;


	/// <summary>
	/// Set in Awake and used by the static notification method, so the manager must have woken
	/// before any achievement completes; a later instance replaces it.
	/// </summary>
	static AchievementManager myRef;

	void Awake()
	{
		myRef = this;
	}

	void Start()
	{
		AchievementHandler.LoadAchievementsStates();
	}

	public List<Achievement> GetActiveAchievements()
	{
		// Handlers come back in index order only after Start has sorted them; each handler must
		// return a non-null list, as AddRange throws on null.
		AchievementHandler[] handlers = AchievementHandler.AchievementHandlers;
		List<Achievement> achs = new List<Achievement>();
		foreach (var handler in handlers)
		{
			achs.AddRange(handler.GetHandlerAchievements());
		}
		return achs;
	}

	static void ShowAchievementNotification()
	{		
		if (myRef.AchievementNotificationUI == null)
		{
			Debug.LogError("notification popup missing");
			return;
		}

		myRef.AchievementNotificationUI.Show();
	}

	public enum AchievementID
	{
		TotalSolvedPuzzle = 0,
		SP_LevelsComplete,
		SP_LevelsPerfectStageComplete,
		SP_LevelsStageComplete,
		TA_PointStageComplete,
		TA_PerfectCompletionStreak,
		TA_MaxPuzzleCompletion,
		FM_PuzzleNmbrCompletion,
		MP_TopRank,
		MP_PerfectDuel
	}


	[System.Serializable]
	public class Achievement
	{
		public Achievement()
		{

		}

		public AchievementID AID { get; protected set; }
		public string SaveID { get; protected set; }
		public int Stage { get; protected set; }

		bool achCompleted = false;
		public bool Completed
		{
			get
			{
				return achCompleted;
			}
			protected set
			{
				// dont show ach if its not newly made
				if (value == achCompleted)
					return;

				// Setting false is ignored, so once completed, an achievement cannot be reset
				// through this setter.
				if (!value)
					return;

				ShowAchievementNotification();

				Game.PlaySound(SoundType.AchievementSound);

				achCompleted = value;

				SaveAchievementState();

				Debug.Log("Completed achievement type: " + AID.ToString());
			}
		}
		

		public bool Acknowledged;

		public string TitleLocaId;
		public string DescriptionLocaId;
		

		public virtual void InitAchievement(int stage)
		{
			// Subclasses must set SaveID before calling this; without it, Stage stays unset and
			// nothing is loaded.
			if (string.IsNullOrEmpty(SaveID))
			{
				Debug.LogError("SaveID not set");
				return;
			}

			Stage = stage;
			LoadSavedAchievementState();
			
		}

		public virtual int GetCurrentValue()
		{
			return -1;
		}

		public virtual int GetRange()
		{
			return 1;
		}

		protected virtual void LoadSavedAchievementState()
		{
			// Writes the field directly rather than through Completed, so loading a finished
			// achievement does not replay the popup or sound; achievements already completed count
			// as acknowledged.
			achCompleted = GameState.GetAchievement(SaveID);
			Acknowledged = achCompleted;
		}

		protected virtual void SaveAchievementState()
		{		
			GameState.SetAchievement(SaveID, achCompleted);
		}
	}

	public class AchievementHandler : ISerializationCallbackReceiver
	{
		static List<AchievementHandler> achHandlers = new List<AchievementHandler>();

		bool loaded = false;

		public int index = 0;

		static Comparison<AchievementHandler> az;

		public static AchievementHandler[] AchievementHandlers
		{
			get { return achHandlers.ToArray(); }
		}

		public static void LoadAchievementsStates()
		{
			SortHandlers();

			foreach (AchievementHandler handler in achHandlers)
			{
				handler.InitAchievements();
			}
			Debug.Log(string.Format("loaded {0} handlers", achHandlers.Count));
		}

		static void SortHandlers()
		{
			// Ascending by index: for example, handlers with indexes 2, 0, 1 initialize in the
			// order 0, 1, 2.
			achHandlers.Sort(delegate(AchievementHandler achHandler1, AchievementHandler achHandler2) 
			{
				return achHandler1.index.CompareTo(achHandler2.index);
			});
		}

		public List<Achievement> ConvertAchievements<T>(List<T> achs)
		{
			Converter<T, Achievement> conv = GetAchievement;
			return achs.ConvertAll(conv);
		}

		public Achievement GetAchievement<T>(T ach)
		{
			return ach as Achievement;
		}

		public virtual List<Achievement> GetHandlerAchievements()
		{
			return null;
		}

		public virtual void InitAchievements()
		{
			Debug.LogError("AchievementHandler.InitAchievements has not been implemented!");
		}

		public void OnBeforeSerialize()
		{			
		}

		public void OnAfterDeserialize()
		{
			// The flag keeps one instance from being added twice if Unity deserializes it again.
			if(loaded)
				return;
			loaded = true;

			achHandlers.Add(this);
		}
	}
}
