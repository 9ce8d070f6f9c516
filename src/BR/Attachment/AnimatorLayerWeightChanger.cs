/*
 * Moves one Animator layer's weight from its current value to a target over a given time, using a
 * coroutine on this component, and can remove itself once done.
 */
using UnityEngine;
using System.Collections;

namespace BR.Attachment
{

    public class AnimatorLayerWeightChanger : MonoBehaviour
    {

        private Coroutine m_weightChangeRoutine = default(Coroutine);

        public void ChangeWeightOverTime(Animator animator, int layerIndex, float weight, float duration, bool destroyOnFinish)
        {
            // A new request stops the fade in progress, so the layer continues from whatever
            // weight that fade had reached.
            if(m_weightChangeRoutine != null)
            {
                StopCoroutine(m_weightChangeRoutine);
            }

            m_weightChangeRoutine = StartCoroutine(ChangeWeightAsync(animator, layerIndex, weight, duration, () => {

                m_weightChangeRoutine = null;

                if(destroyOnFinish)
                {
                    Destroy(this);
                }
            }));
        }

        private IEnumerator ChangeWeightAsync(Animator animator, int layerIndex, float weight, float duration, System.Action callback)
        {
            float iw = animator.GetLayerWeight(layerIndex);
            float interpolation = 0f;

            if(duration > 0f)
            {
                while(interpolation < 1f)
                {
                    animator.SetLayerWeight(layerIndex, Mathf.Lerp(iw, weight, interpolation));

                    // Each frame adds deltaTime/duration, capped at 1 per step; with duration 0.5
                    // and a 0.02 s frame the step is 0.04, about 25 frames.
                    interpolation += Mathf.Clamp01(Time.deltaTime * (1f / duration));

                    yield return null;
                }
            }

            // Sets the exact target, since the last lerp step stops short of it and a non-positive
            // duration skips the loop.
            animator.SetLayerWeight(layerIndex, weight);

            if(callback != null)
                callback();
        }
    }
}
