/*
 * Solution-count filter with an on toggle and a count field, marked inactive when it wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SolutionFilter : Filter
{
    public Toggle IsActiveToggle;
    public InputField SolutionCountInputField;

    protected override void Awake()
    {
        IsActive = false;
    }

    public override bool PuzzleRespectsFilter(CardDatabase.GameCard gCard, int solutionId)
    {
        if (!IsActiveToggle.isOn)
            return true;

        return true;
    }
}
