/*
 * No-op transition: nothing animates, BeginTransition runs the callback at once, and every query
 * reports no running transition, so callers must accept null coroutines.
 */
using UnityEngine;
using System;

namespace UI
{
    public class GUITransitionDefault : GUITransitionBase
    {
        public override bool isTransition
        {
            get { return false; }
        }

        public override Coroutine BeginTransition(bool activeState, Action callback)
        {
            if (callback != null)
            {
                callback();
            }
            // Yielding this null in a Unity coroutine only waits one frame.
            return null;
        }

        public override Coroutine GetTransition()
        {
            return null;
        }

        public override Coroutine RevertTransition()
        {
            return null;
        }
    }
}
