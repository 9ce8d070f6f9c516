/*
 * Drives a GUI show or hide transition through an Animator on layer 0. BeginTransition starts a
 * coroutine that sets the Show or Hide trigger, waits out the Waiting state and then the triggered
 * state, and notifies the sibling GUIBase before and after. The stored coroutine handle doubles as
 * the busy flag, so a call during a run returns that run instead of starting another.
 * RevertTransition stops any run and plays Show until Waiting is reached again.
 */
using System;
using System.Collections;
using BR;
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof(GUIBase))]
    public class GUITransitionAnimator : GUITransitionBase
    {
        GUIBase m_guiBase;
        public GUIBase guiBase
        {
            get
            {
                // Cached on first access; RequireComponent keeps a GUIBase on the same object.
                if (m_guiBase == null)
                {
                    m_guiBase = GetComponent<GUIBase>();
                }
                return m_guiBase;
            }
        }

        [SerializeField]
        Animator m_animator;
        public Animator animator { get { return m_animator; } }

        AnimationState m_currentAnimationState;
        protected AnimationState currentAnimationStatte { get { return m_currentAnimationState; } }

        Coroutine m_animationCoroutine;
        public Coroutine animationCoroutine
        {
            get { return m_animationCoroutine; }
            set { m_animationCoroutine = value; }
        }

        public override bool isTransition { get { return m_animationCoroutine != null; } }

        public override Coroutine BeginTransition(bool activeState, Action callback = null)
        {
            // During a running transition, activeState and callback of this call are ignored.
            if (m_animationCoroutine == null)
            {
                m_animationCoroutine = StartCoroutine(Play(activeState, callback));
            }
            return m_animationCoroutine;
        }

        public override Coroutine GetTransition() 
        {
            return m_animationCoroutine;
        }

        public override Coroutine RevertTransition()
        {
            if(m_animationCoroutine != null)
            {
                StopCoroutine(m_animationCoroutine);
            }
            // Unlike Play, this skips TransitionStart, and the callback of a stopped run never
            // fires.
            m_animationCoroutine = StartCoroutine(RevertPlay());
            return m_animationCoroutine;
        }

        protected IEnumerator Play(bool activeState, Action callback)
        {
            guiBase.TransitionStart();
            
            string varName = activeState ? "Show" : "Hide";
            // The Animator needs states named Waiting, Show and Hide, with triggers sharing the
            // Show and Hide names.
            int hashStateWaiting = Animator.StringToHash("Waiting");
            int hashStateCurrentAnim = Animator.StringToHash(varName);

            m_animator.SetTrigger(varName);

            // The trigger takes effect on a later frame, so first wait while still in Waiting,
            // then while the triggered state plays; leaving it ends the transition.
            while (m_animator.GetCurrentAnimatorStateInfo(0).shortNameHash == hashStateWaiting)
            {
                yield return null;
            }
            while (m_animator.GetCurrentAnimatorStateInfo(0).shortNameHash == hashStateCurrentAnim)
            {
                yield return null;
            }

            // Cleared before TransitionFinish and the callback, so isTransition is already false
            // and either may start a new transition.
            m_animationCoroutine = null;
            guiBase.TransitionFinish();
            
            if (callback != null)
            {
                callback();
            }
        }

        protected IEnumerator RevertPlay()
        {
            string varName = "Show";
            int hashStateCurrentAnim = Animator.StringToHash("Waiting");

            m_animator.SetTrigger(varName);

            // Completes only once layer 0 reaches the Waiting state.
            while (m_animator.GetCurrentAnimatorStateInfo(0).shortNameHash != hashStateCurrentAnim)
            {
                yield return null;
            }

            m_animationCoroutine = null;
            guiBase.TransitionFinish();
        }
    }
}
