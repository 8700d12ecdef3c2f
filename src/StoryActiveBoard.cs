/*
 * Hands out text boards in rotation. Each GetEmptyBoard call hides the board from two calls back,
 * moves the current board to previous and brings in a new one.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryActiveBoard : MonoBehaviour
{
    private StoryTextBoard currentBoard;

    private StoryTextBoard prevBoard;

    private StoryTextBoard emptyBoard;

    [SerializeField]
    private List<StoryTextBoard> boards = new List<StoryTextBoard>();

    public StoryTextBoard GetEmptyBoard()
    {
        StoryTextBoard tmpCurBoard = null;
        if (prevBoard != null)
        {
            tmpCurBoard = prevBoard;
            tmpCurBoard.SetMoveAnimation(StoryTextBoard.MOVE.HIDE);
        }
        
        if (currentBoard != null)
        {
            prevBoard = currentBoard;
            prevBoard.SetMoveAnimation(StoryTextBoard.MOVE.NEXT);
        }
        

        // From the third call on, the board hidden two steps back is reused, so three boards cycle
        // b0, b1, b2, b0, b1, and so on.
        if (emptyBoard != null)
        {
            currentBoard = emptyBoard;
        }
        else
        {
            if (boards.Count == 0)
                return null;
            currentBoard = boards[0];
            boards.RemoveAt(0);
        }

        if (tmpCurBoard != null)
        {
            emptyBoard = tmpCurBoard;
        }
        

        currentBoard.SetMoveAnimation(StoryTextBoard.MOVE.NEW);

        return currentBoard;
    }

    public StoryTextBoard GetCurrentBoard()
    {
        return currentBoard;
    }
}
