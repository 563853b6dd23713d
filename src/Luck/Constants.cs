/*
 * Numbers the game types from 1, so Vortex is 1 and DoublePlay is 4.
 */
using UnityEngine;

namespace Luck
{
    public class Constants
    {
        public enum GameTypes
        {
            Vortex = 1,
            Equilibrium,
            TimeMachine,
            DoublePlay,
        };
    } // class
}
