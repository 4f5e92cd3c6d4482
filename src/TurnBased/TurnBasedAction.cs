/*
 * Holds a named action's elapsed turns and its target turn count. A target of -1 marks the action
 * as looping.
 */
using UnityEngine;

namespace TurnBased {
    public class TurnBasedAction {

        public string Name;
        public int TurnsElapsed;
        public int TotalTurnsToComplete; // use -1 for loop forever;
        public bool IsLooping;

        public TurnBasedAction(string name, int TotalTurnsToComplete = -1)
        {
            this.Name = name;
            this.TotalTurnsToComplete = TotalTurnsToComplete;
            // IsLooping is set only here, so later changes to TotalTurnsToComplete do not update
            // it.
            IsLooping = TotalTurnsToComplete == -1;
        }

        /// <summary>
        /// For example, a target of 5 turns with 2 elapsed gives 3 remaining.
        /// </summary>
        public int TurnsRemaining { get {
                return TotalTurnsToComplete - TurnsElapsed;
            }
        }

        /// <summary>
        /// Only the elapsed count is cleared. The target and the looping flag stay the same.
        /// </summary>
        public void Reset() {
            TurnsElapsed = 0;
        }

        public override string ToString() {
            return "{Name: " + Name + ", TurnsRemaining: " + (TotalTurnsToComplete - TurnsElapsed) + ", TotalTurnsToComplete: " + TotalTurnsToComplete +  " }";       
        }
    }
}
