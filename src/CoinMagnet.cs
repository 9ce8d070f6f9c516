/*
 * Temporary coin magnet. StartMagnet adds a trigger sphere of the given radius, and each coin that
 * enters it with no floor between magnet and coin is pulled to the target transform by its own
 * coroutine. When the pull ends, the coin is announced with the Coin collectable event. While the
 * magnet is active it disables CoinMagnetBoots on the same object. StopMagnet finishes all pulls,
 * re-enables the boots and removes the trigger and this component.
 */
using System.Collections;
using UnityEngine;

public class CoinMagnet : MonoBehaviour
{
    #region Private Variables

    SphereCollider m_sphereTrigger;

    bool m_active;

    float m_coinGrabTime;

    GameObject m_child;

    int m_coroutineCount;

    bool m_forceFinish;

    Transform m_magnetTransform;

    LayerMask m_floorMask;

    #endregion

    #region MonoBehaviour Methods

    void Awake()
    {
        m_floorMask = 1 << LayerMask.NameToLayer("Floor");
    }

    #endregion

    #region Public Methods

    public void StartMagnet(float radius, float coinGrabTime, Transform targetTransform)
    {
        m_magnetTransform = targetTransform;
        m_child = new GameObject();
        m_child.transform.parent = transform;
        m_child.transform.localPosition = Vector3.zero;
        m_child.transform.localRotation = Quaternion.identity;
        m_child.transform.localScale = Vector3.one;
        m_child.layer = 13;
        m_sphereTrigger = m_child.AddComponent<SphereCollider>();
        m_sphereTrigger.isTrigger = true;
        m_sphereTrigger.radius = radius;

        m_coinGrabTime = coinGrabTime;

        m_coroutineCount = 0;
        m_forceFinish = false;

        m_active = true;

        if (GetComponent<CoinMagnetBoots>() != null)
            GetComponent<CoinMagnetBoots>().enabled = false;

    }

    /// <summary>
    /// As an iterator, this must be run through StartCoroutine. It waits for every running pull to
    /// end, which takes about a frame once m_forceFinish drives their progress to 1.
    /// </summary>
    public IEnumerator StopMagnet()
    {
        m_active = false;
        m_forceFinish = true;

        while (m_coroutineCount > 0)
            yield return null;

        if (GetComponent<CoinMagnetBoots>() != null)
            GetComponent<CoinMagnetBoots>().enabled = true;

        Destroy(m_child);
        Destroy(this);
    }

    #endregion

    #region Private Methods

    void OnTriggerEnter(Collider col)
    {
        if (m_active)
        if (col.enabled && col.CompareTag("Coin"))
        {
            if (!Physics.Raycast(m_magnetTransform.position, (col.bounds.center - m_magnetTransform.position).normalized,
                Vector3.Distance(col.transform.position, m_magnetTransform.position), m_floorMask))
            {
                StartCoroutine(AttractObjectCorouine(col.transform, m_coinGrabTime));
                // Disabling the coin's collider marks it as taken, so the enabled check above
                // keeps it from being grabbed twice.
                col.enabled = false;
            }
        }
    }

    public void DebugRaycast(Vector3 origin, Vector3 direction, float distance, Color color, float duration)
    {
        Debug.DrawRay(origin, direction * distance, color, duration);
    }

    public IEnumerator AttractObjectCorouine(Transform target, float time)
    {
        m_coroutineCount++;
        float percent = 0f;
        float elapsed = 0f;
        // The coin's offset from the magnet is lerped toward zero and added to the magnet's
        // current position, so the coin follows the moving magnet. With time 0.5, after 0.25
        // seconds the coin sits at half its starting offset.
        Vector3 startPositionLocal = target.position - m_magnetTransform.position;
        target.parent = null;
        while (percent < 1f)
        {
            percent = (m_forceFinish) ? 1f : elapsed / time;
            if (target != null)
            {
                Vector3 localPosition = Vector3.Lerp(startPositionLocal, Vector3.zero, percent);
                target.position = m_magnetTransform.position + localPosition;
            }
            else
            {
                break;
            }
            yield return null;
            elapsed += Time.deltaTime;
        }
        if (target == null)
        {
            // A coin destroyed mid-flight still decrements the counter, so StopMagnet does not
            // wait on it.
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
