/*
 * Shows the goal object for one level goal and hides all the others.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Model.Level;
using UnityEngine;

public class GoalContainer : MonoBehaviour
{
    [SerializeField] 
    private List<GoalObject> _allGoal = new List<GoalObject>();

    public void SetGoal(LevelGoal goal)
    {
        foreach (var goalObject in _allGoal)
        {
            // Every entry matching the goal is shown, so duplicates appear together; with no match
            // every goal object is hidden.
            NGUITools.SetActive(goalObject.objGoal, goalObject.goal == goal);
        }
    }

    [Serializable]
    public class GoalObject
    {
        public LevelGoal goal;
        public GameObject objGoal;
    }
}
