/*
 * Short-range coin magnet around the character's body. StartMagnet builds a trigger capsule from
 * the character's collider, with half its radius, and pulls touched coins toward the chest bone.
 * Each physics step the capsule is stretched down toward the ground so coins below the character
 * are reached as well. If a CoinMagnet is on the same object at start, the boots disable
 * themselves, and CoinMagnet switches them off and back on around its own run. StopMagnet waits
 * for running pulls, then removes the capsule and this component.
 */
using System.Collections;
using UnityEngine;

public class CoinMagnetBoots : MonoBehaviour
{
    #region Private Variables

    CapsuleCollider m_capsuleTrigger;

    bool m_active;

    float m_coinGrabTime;

    GameObject m_child;

    int m_coroutineCount;

    bool m_forceFinish;

    Transform m_magnetTransform;

    LayerMask m_floorMask;

    CapsuleCollider m_characterCollider;

    float m_capsuleTriggerRadius;

    #endregion

    #region Public Methods

    public void StartMagnet(BusRushCharacter character, float coinGrabTime)
    {
        m_magnetTransform = character.armature.animator.GetBoneTransform(HumanBodyBones.Chest);
        m_child = new GameObject();
        m_child.transform.parent = transform;
        m_child.transform.localPosition = Vector3.zero;
        m_child.transform.localRotation = Quaternion.identity;
        m_child.transform.localScale = Vector3.one;
        m_child.layer = 13;
        m_capsuleTrigger = m_child.AddComponent<CapsuleCollider>();
        m_capsuleTrigger.isTrigger = true;
        m_characterCollider = character.motor.collider;
        m_capsuleTrigger.center = m_characterCollider.center;
        m_capsuleTriggerRadius = m_characterCollider.radius * 0.5f;
        m_capsuleTrigger.radius = m_capsuleTriggerRadius;
        m_capsuleTrigger.height = m_characterCollider.height;
        m_floorMask = character.motor.groundCollisionMask;

        m_coinGrabTime = coinGrabTime;

        m_coroutineCount = 0;
        m_forceFinish = false;

        m_active = true;

        if (GetComponent<CoinMagnet>() != null)
            enabled = false;
    }

    void FixedUpdate()
    {
        RaycastHit hit;
        // Ground closer than the capsule's full diameter shrinks the radius to half the distance.
        // Otherwise the radius is restored and the capsule is stretched toward the ground: radius
        // 0.25 and a hit at 3 give a centre 1.5 below and a height of 2.75. With no ground within
        // 5 units, the capsule is sized as if the ground were 5 below.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 5f, m_floorMask, QueryTriggerInteraction.Ignore))
        {
            if (hit.distance < m_capsuleTriggerRadius * 2f)
            {
                m_capsuleTrigger.radius = hit.distance / 2f;
            }
            else
            {
                if (m_capsuleTrigger.radius < m_capsuleTriggerRadius)
                    m_capsuleTrigger.radius = m_capsuleTriggerRadius;

                m_capsuleTrigger.center = -(transform.up * (hit.distance * 0.5f));
                m_capsuleTrigger.height = hit.distance - m_capsuleTrigger.radius;
            }
        }
        else
        {
            m_capsuleTrigger.center = -(transform.up * 2.5f);
            m_capsuleTrigger.height = 5f - m_capsuleTrigger.radius;
        }
    }

    public IEnumerator StopMagnet()
    {
        m_active = false;
        m_forceFinish = true;

        while (m_coroutineCount > 0)
            yield return null;

        Destroy(m_child);
        Destroy(this);
    }

    #endregion

    #region Private Methods

    void OnTriggerEnter(Collider col)
    {
        // The enabled check is needed because Unity still delivers trigger messages to a disabled
        // MonoBehaviour.
        if (enabled)
        if (m_active)
        if (col.enabled && col.CompareTag("Coin"))
        {
            StartCoroutine(AttractObjectCorouine(col.transform, m_coinGrabTime));
            col.enabled = false;
        }
    }

    public IEnumerator AttractObjectCorouine(Transform target, float time)
    {
        m_coroutineCount++;
        float percent = 0f;
        float elapsed = 0f;
        Vector3 startPosition = target.position;
        float startDistance = Mathf.Abs(target.position.z - m_magnetTransform.position.z);
        // A coin at or behind the chest is lerped straight to it over time. A coin ahead takes its
        // progress from how much of its starting z gap has closed, and only its x and y are
        // lerped; for example, a start gap of 4 now at 1 gives 0.75.
        bool fromBehind = target.position.z <= m_magnetTransform.position.z;
        float lastPosZ = 0f;
        Vector3 auxPos = Vector3.zero;

        target.parent = null;

        while (percent < 1f)
        {
            percent = (m_forceFinish) ? 1f : elapsed / time;
            if (target != null)
            {
                // The z-gap branch applies only while the coin's z has changed since the previous
                // frame; once z holds still, the time-based lerp takes over.
                if (fromBehind || lastPosZ == target.position.z)
                {
                    target.position = Vector3.Lerp(startPosition, m_magnetTransform.position, percent);
                }
                else
                {
                    auxPos = target.position;
                    if (target.position.z < m_magnetTransform.position.z)
                    {
                        // A coin that has fallen behind the chest is held at the chest's z.
                        auxPos.z = m_magnetTransform.position.z;
                    }
                    if (startDistance > 0f)
                        percent = Mathf.Clamp01(1f - (Mathf.Abs(target.position.z - m_magnetTransform.position.z) / startDistance));
                    else
                        percent = 1f;
                    auxPos.y = Mathf.Lerp(startPosition.y, m_magnetTransform.position.y, percent);
                    auxPos.x = Mathf.Lerp(startPosition.x, m_magnetTransform.position.x, percent);
                    target.position = auxPos;
                }
            }
            else
            {
                break;
            }

            lastPosZ = target.position.z;
            yield return null;
            elapsed += Time.deltaTime;
        }
        if (target == null)
        {
            m_coroutineCount--;
            yield break;
        }
        Collectable collectable = target.GetComponent<Collectable>();
        if (collectable != null && collectable is CollectableSound)
        {
            ((CollectableSound)collectable).PlaySound();
        }
        Messenger.Broadcast((uint)BusEvent.CollectableEvents.Coin, collectable);
        m_coroutineCount--;
    }

    #endregion
}
