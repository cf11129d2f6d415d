/*
 * Tile filter that passes a puzzle solution only if it contains every required tile and none of
 * the excluded ones, as set on its buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileFilterManager : Filter
{
    public TileFilterButton[] tFilters;

    protected override void Awake()
    {
        base.Awake();

        //override default value
        IsActive = true;
    }

    public override bool PuzzleRespectsFilter(CardDatabase.GameCard gCard, int solutionId)
    {
        CardDatabase.TileList solution = gCard.GetSolutionByIndex(solutionId);

        // For example, with tile 3 required and tile 7 excluded, a solution holding tiles 3 and 5
        // passes, one holding 3 and 7 fails at the exclude, and one holding only 5 fails at the
        // include. With no buttons, or all of them off, every solution passes.
        for (int k = 0; k < tFilters.Length; k++)
        {
            //tile is not searched
            TileFilterButton tTab = tFilters[k];
            // An off button places no condition.
            if (tTab.state == TileFilterButton.TileFilterState.off)
            {
                continue;
            }

            //find internal tile of cards
            bool hasTile = false;
            for (int l = 0; l < solution.tPositions.Length; l++)
            {
                CardTile tile = solution.tPositions[l];
                if (tTab.TileId == tile.tileId)
                {
                    hasTile = true;
                }
            }

            //filter setting
            if (hasTile)
            {
                if (tTab.state == TileFilterButton.TileFilterState.exclude)
                {
                    return false;
                }
            }
            else
            {
                if (tTab.state == TileFilterButton.TileFilterState.include)
                {
                    return false;
                }
            }
        }

        return true;
    }

    //reset all
    public void ResetFilters()
    {
        // Each button goes back to off.
        foreach (TileFilterButton filter in tFilters)
            filter.Reset();
    }
}
