/*
 * Moves a slider through queued target values, one tween at a time. Each objective completion
 * starts a draining coroutine. m_lockCoroutine lets only one drain run, so later calls return at
 * once and the running loop picks up their targets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BR.GUI
{
    public class ProgressMission : MonoBehaviour {

        [SerializeField]
        Slider m_progressBar;
        [SerializeField]
        float m_timeMoveNextStar;

        Level m_level;
        void Start () {
            m_progressBar.normalizedValue = 0;
        }

        bool m_lockCoroutine;
        List<float> listTargets = new List<float>();
        private void OnObjectiveComplete(Objective objective)
        {
            StartUpdateSliderCoroutine();
        }

        void StartUpdateSliderCoroutine()
        {
            StartCoroutine(PileObjectivesCompletes());
        }

        IEnumerator PileObjectivesCompletes()
        {
            if (!m_lockCoroutine)
            {
                m_lockCoroutine = true;
                while (listTargets.Count > 0)
                {
                    // The front target stays listed until its tween ends.
                    yield return StartCoroutine(UpdateSliderCoroutine(listTargets[0]));
                    listTargets.RemoveAt(0);
                }
                m_lockCoroutine = false;
            }
        }

        IEnumerator UpdateSliderCoroutine(float targetValue)
        {
            // Starting from the current value lets each tween continue where the last stopped.
            float lastValue = m_progressBar.normalizedValue;
            float elapsed = 0f;
            float percentaje = 0f;
            // Clamping to exactly 1 ends the loop. With 0.5 s and 0.2 s frames, the value goes
            // 0.4, 0.8, 1.
            while (percentaje != 1f)
            {
                elapsed += Time.deltaTime;
                percentaje = elapsed / m_timeMoveNextStar;
                if(percentaje > 1)
                {
                    percentaje = 1;
                }
                m_progressBar.normalizedValue = Mathf.Lerp(lastValue, targetValue, percentaje);
                yield return null;
            }
        }

        private void OnDestroy()
        {
        }
    }
}
