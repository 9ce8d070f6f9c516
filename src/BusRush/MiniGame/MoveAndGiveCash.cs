/*
 * Moves an object to a target after a delay while turning it toward the main camera's up
 * direction, then destroys the object.
 */
using System.Collections;
using UnityEngine;

namespace BusRush.MiniGame
{
    public class MoveAndGiveCash : MonoBehaviour
    {

        public void VuelaFelizHijoMio(Vector3 targetPosition, float startTime, float moveTime, int cashToGive)
        {
            StartCoroutine(MoveRoutine(targetPosition, startTime, moveTime, cashToGive));
        }

        IEnumerator MoveRoutine(Vector3 targetPosition, float startTime, float moveTime, int cashToGive)
        {
            float percent = 0f;
            float elapsed = 0f;

            Vector3 startPosition = transform.position;
            Quaternion startRotation = transform.rotation;
            // The start pose and the end rotation are taken when the routine starts, before the
            // delay.
            Quaternion endRotation = Quaternion.LookRotation(Camera.main.transform.up);

            yield return new WaitForSeconds(startTime);


            while (percent < 1)
            {
                yield return null;
                elapsed += Time.deltaTime;

                percent = Mathf.Clamp01(elapsed / moveTime);
                transform.position = Vector3.Lerp(startPosition, targetPosition, percent);
                // Rotation runs 1.25 times faster and Quaternion.Lerp clamps its factor. With
                // moveTime 2, the turn completes at 1.6 s while the move ends at 2 s.
                transform.rotation = Quaternion.Lerp(startRotation, endRotation, percent * 1.25f);
            }

            Destroy(this.gameObject);
        }

    }
}
