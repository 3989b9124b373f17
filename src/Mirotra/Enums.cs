/*
 * Declares the state enums for Mirotra, turnable and draggable parts, camera modes, and the second
 * tutorial.
 */
using System.Runtime;
using UnityEngine;

namespace Mirotra
{
    public enum MirotraState
    {
        Blank, Builded, Scrambled, Solved, Halt
    }
    public enum TurnableStates
    {
        Idle,
        Truning
    }
    public enum DragableHandleStates
    {
        Idle,
        Holding
    }
    public enum MirotraCameraStates
    {
        Orbital,
        Focused,
        Over
    }
    public enum Tutorial2_States
    {
        Playing,
        Paused,
        /// <summary>
        /// Tutorial2's Update handles only Playing and Paused, so Stoped leaves the camera still.
        /// </summary>
        Stoped
    }
}
