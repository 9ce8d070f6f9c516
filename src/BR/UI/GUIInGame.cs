/*
 * Base for the in-game HUD screens. Awake starts a coroutine that keeps inputActive false each
 * frame while the loading flag is set, and sets it true once the flag clears. Start registers the
 * subclass listeners and calls OnEnterIngame on the ads instance, and OnDestroy removes those
 * listeners.
 */
using UI;
using UnityEngine;

namespace BR.UI
{
    public abstract class GUIInGame : GUIBase
    {
        [SerializeField]
        private float m_doubleTapTime = 0.35f;

        public bool m_moved;

        protected abstract void StartListeners();

        protected abstract void RemoveListeners();

        protected override void Awake()
        {
            base.Awake();
            StartCoroutine(ActiveHUDCorroutine());
        }

        private System.Collections.IEnumerator ActiveHUDCorroutine()
        {
            while (GUILoadingIngame.m_LoadingActive)
            {
                inputActive = false;
                yield return null;
            }

            inputActive = true;
        }

        protected override void Start()
        {
            base.Start();

            StartListeners();

            AlbeTix.BxAds.instance.OnEnterIngame();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListeners();
        }

        public override void OnCancel()
        {
        }
    }
}
