/*
 * Scores one card solution by how fully its tiles fill their enclosing rectangle and, when the
 * toggle is on, rejects solutions that score below the number typed in the input field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AreaFilter : Filter {
    public Toggle IsActiveToggle;
    public InputField SolutionCountInputField;   

    protected override void Awake() {
        base.Awake();
        IsActive = true;
    }

    public override bool PuzzleRespectsFilter(CardDatabase.GameCard gCard, int solutionId) {
        if (!IsActiveToggle.isOn)
            return true;

        int minimumPercentage;

        if(!Int32.TryParse(SolutionCountInputField.text,out minimumPercentage))
        {
            minimumPercentage = 0;
        }

        int realArea = 0;
        // This starts as the zero rectangle at the origin, so the enclosing box always includes
        // (0,0) as well as every tile's bounds.
        IntRect chkRect = new IntRect();

        foreach(CardTile t in gCard.GetSolutionByIndex(solutionId).tPositions)
        {
            realArea += t.TileRef.Area;
            chkRect.Encapsulate(ref t.TileBounds);
        }

        int boundsArea = chkRect.Area;

        // The result is truncated toward zero. For example, tiles covering 7 cells of a 3x3 box
        // give 77. Unparsable input text sets the minimum to 0.
        int percentage = (int)(((float)realArea / (float)boundsArea) * 100f);

        if (percentage < minimumPercentage)
            return false;   
        
        return true;
    }
}
