/*
 * Abstract contract for GUI transitions on a UIBehaviour: report whether one is running, start one
 * toward shown or hidden, return the current one, or revert it.
 */
using System;
using BR;
using UnityEngine.EventSystems;

namespace UI
{
    public abstract class GUITransitionBase : UIBehaviour, IGUITransition
    {
        public abstract bool isTransition { get; }
        public abstract UnityEngine.Coroutine BeginTransition(bool activeState, Action callback);
        public abstract UnityEngine.Coroutine GetTransition();
        public abstract UnityEngine.Coroutine RevertTransition();
    }
}
