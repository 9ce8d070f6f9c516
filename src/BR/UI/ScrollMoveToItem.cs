/*
 * Scrolls a vertical ScrollRect so a chosen child of the button container comes into view, either
 * at once, by a timed lerp, or as a full top-to-bottom sweep shaped by an animation curve. Each
 * placement converts the scroll rect's world position into the container's local space, subtracts
 * an offset to get a reference line, and compares it with the child's local Y. The
 * coroutine-starting methods return their Coroutine, so callers can yield until the motion ends.
 * Awake resolves unset item bounds from the container's child count, so the children must exist by
 * then.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace BR.UI
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollMoveToItem : MonoBehaviour
    {
        [SerializeField] private RectTransform m_transformContainerButton;
        [SerializeField] private ScrollRect m_scrollRect;
        [Header("Animation Tour levels")]
        [SerializeField] private AnimationCurve m_easeMovement;
        /// <summary>
        /// -1 means unset; Awake turns the min into 0 and the max into the index of the container's
        /// last child.
        /// </summary>
        [SerializeField] private int m_indexMinItem = -1;
        [SerializeField] private int m_indexMaxItem = -1;
        /// <summary>
        /// Subtracted from the container-local Y of the scroll rect to form the reference line, and
        /// from the target position in CenterInChild.
        /// </summary>
        [SerializeField] private float m_offsetCenterScreen = 0.5f;
        /// <summary>
        /// Length in seconds of the tour; elapsed / m_timeTour is the input to m_easeMovement.
        /// </summary>
        [SerializeField] private float m_timeTour = 1;

        public RectTransform content
        {
            get { return m_scrollRect.content; }
        }

        public bool enableRayCast
        {
            // Reads the Image on this GameObject on every access, so that Image decides whether
            // the scroll area catches pointer events.
            get { return GetComponent<Image>().raycastTarget; }
            set { GetComponent<Image>().raycastTarget = value; }
        }

        private void Awake()
        {
            if (m_indexMinItem == -1)
                m_indexMinItem = 0;
            
            if (m_indexMaxItem == -1)
                m_indexMaxItem = m_transformContainerButton.childCount - 1;
        }

        private void Start()
        {
        }

        public void CenterInChild(int index)
        {
            // Reference line: the scroll rect's origin in container-local space, minus the offset.
            float position = m_transformContainerButton.InverseTransformPoint(m_scrollRect.transform.position).y - m_offsetCenterScreen;
            // Target anchored Y is the negated child height minus half the screen, minus the
            // offset; a child at -800 with a 1920 screen gives -(-800 - 960) - 0.5 = 1759.5.
            float localPositionChild = -GetPositionYContent(index) - m_offsetCenterScreen;
            float childPositionY = m_transformContainerButton.GetChild(index).localPosition.y;
            // Content moves only when the child sits above the reference line; otherwise the
            // scroll is left where it is.
            if (childPositionY > position)
            {
                var localPosition = m_scrollRect.content.anchoredPosition3D;
                m_scrollRect.content.anchoredPosition3D = new Vector3(localPosition.x, localPositionChild,
                    localPosition.z);
            }
        }

        private float GetPositionYContent(int index)
        {
            return m_transformContainerButton.GetChild(index).localPosition.y - Globals.SCREEN_HEIGHT / 2;
        }

        public Coroutine LerpToIndex(int indexOrigin, int indexDestination)
        {
            return StartCoroutine(LerpScroll(indexOrigin, indexDestination));
        }

        private IEnumerator LerpScroll(int indexOrigin, int indexDestination)
        {
            var valueNormalOrigin = m_scrollRect.verticalNormalizedPosition;
            var sizeContentY = m_scrollRect.content.sizeDelta.y;

            var centerScreenPositionY = m_transformContainerButton.InverseTransformPoint(m_scrollRect.transform.position).y - m_offsetCenterScreen;
            // Divides by content height so the line can be compared with normalized scroll values.
            var centerScreenPositionNormalizedY = centerScreenPositionY / sizeContentY;

            var buttonDestinationPositionY = m_transformContainerButton.GetChild(indexDestination).localPosition.y;

            var valueNormalDestination = buttonDestinationPositionY / sizeContentY;
            // When the destination is not above the reference line, the coroutine waits one frame
            // and ends without scrolling.
            if (valueNormalDestination > centerScreenPositionNormalizedY)
            {
                valueNormalDestination = valueNormalOrigin + (valueNormalDestination - centerScreenPositionNormalizedY);
                float elapsed = 0.0f;
                float percentage = 0;
                while (percentage != 1)
                {
                    elapsed += Time.deltaTime;
                    // The duration here is one second and does not use m_timeTour; the percentage
                    // is clamped to exactly 1 so the loop ends on the destination.
                    percentage = elapsed / 1f;
                    if (percentage > 1)
                    {
                        percentage = 1;
                    }

                    m_scrollRect.verticalNormalizedPosition =
                        Mathf.Lerp(valueNormalOrigin, valueNormalDestination, percentage);
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
        }

        public Coroutine PlayTourLevels()
        {
            return StartCoroutine(TourLevelsCoroutine());
        }

        private IEnumerator TourLevelsCoroutine()
        {
            float elapsed = 0.0f;
            // Starts at the top (1); once elapsed passes m_timeTour it sets 0, which ends the loop
            // on the next check.
            m_scrollRect.verticalNormalizedPosition = 1;
            while (m_scrollRect.verticalNormalizedPosition != 0)
            {
                elapsed += Time.deltaTime;
                var percentage = elapsed / m_timeTour;
                m_scrollRect.verticalNormalizedPosition =
                    percentage > 1 ? 0 : m_easeMovement.Evaluate(percentage);

                yield return null;
            }
        }

        public void ResetScrollPosition()
        {
            // 0 is the bottom of a vertical scroll.
            m_scrollRect.verticalNormalizedPosition = 0;
        }
    }
}
