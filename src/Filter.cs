/*
 * Keeps a static list of every live filter component and checks a puzzle against them.
 * PuzzleRespectsFilters passes only when each active filter accepts the card and solution index;
 * it skips inactive filters and returns true when none is active.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class Filter : MonoBehaviour
{

    public bool IsActive { get; protected set; }

    public static List<Filter> Filters = new List<Filter>();

    public abstract bool PuzzleRespectsFilter(CardDatabase.GameCard gCard, int solutionId);

    public static bool PuzzleRespectsFilters(CardDatabase.GameCard gCard, int solutionId)
    {
        foreach (Filter filter in Filters)
        {
            if (!filter.IsActive)
                continue;
            if (!filter.PuzzleRespectsFilter(gCard,solutionId))
                return false;
        }
        return true;
    }

	// Use this for initialization
	protected virtual void Awake()
	{
        // OnDestroy removes the entry again.
        Filters.Add(this);
	}

	protected virtual void OnDestroy()
	{
		Filters.Remove(this);
	}

}
