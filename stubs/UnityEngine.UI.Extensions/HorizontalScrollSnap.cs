// Stand-in for UnityEngine.UI.Extensions.HorizontalScrollSnap (Unity UI Extensions): pages side by side in the ScrollRect's content; GoToScreen moves to a page at transitionSpeed, a drag ends on the nearest page, the page events fire for real.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        [Serializable] public class SelectionChangeStartEvent : UnityEvent { }
        [Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }
        [Serializable] public class SelectionChangeEndEvent : UnityEvent<int> { }

        [Tooltip("Page shown first (0 based).")]
        public int StartingScreen = 0;

        [Tooltip("How fast the content moves to a page: the share of the way covered per second.")]
        public float transitionSpeed = 7.5f;

        [SerializeField] private SelectionChangeStartEvent m_OnSelectionChangeStartEvent = new SelectionChangeStartEvent();
        [SerializeField] private SelectionPageChangedEvent m_OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
        [SerializeField] private SelectionChangeEndEvent m_OnSelectionChangeEndEvent = new SelectionChangeEndEvent();

        [NonSerialized] ScrollRect m_ScrollRect;
        [NonSerialized] GameObject[] m_ChildObjects = new GameObject[0];
        [NonSerialized] int m_CurrentPage;
        [NonSerialized] bool m_Initialised;
        [NonSerialized] bool m_Lerp;
        [NonSerialized] float m_LerpTargetX;

        public SelectionChangeStartEvent OnSelectionChangeStartEvent { get => m_OnSelectionChangeStartEvent; set => m_OnSelectionChangeStartEvent = value; }
        public SelectionPageChangedEvent OnSelectionPageChangedEvent { get => m_OnSelectionPageChangedEvent; set => m_OnSelectionPageChangedEvent = value; }
        public SelectionChangeEndEvent OnSelectionChangeEndEvent { get => m_OnSelectionChangeEndEvent; set => m_OnSelectionChangeEndEvent = value; }

        /// <summary>The content of the ScrollRect: the pages are its children.</summary>
        public RectTransform _screensContainer
        {
            get
            {
                if (m_ScrollRect == null) m_ScrollRect = GetComponent<ScrollRect>();
                return m_ScrollRect != null ? m_ScrollRect.content : null;
            }
        }

        /// <summary>The pages as they were at the last layout (AddChild/RemoveChild/start).</summary>
        public GameObject[] ChildObjects { get { EnsureInitialised(); return m_ChildObjects; } }

        /// <summary>Number of pages under the content now.</summary>
        public int childCount => _screensContainer != null ? _screensContainer.childCount : 0;

        public int CurrentPage { get { EnsureInitialised(); return m_CurrentPage; } }

        void Start() => EnsureInitialised();

        void EnsureInitialised()
        {
            if (m_Initialised || _screensContainer == null) return;
            m_Initialised = true;
            DistributePages();
            m_CurrentPage = Mathf.Clamp(StartingScreen, 0, Mathf.Max(0, m_ChildObjects.Length - 1));
            SetContainerX(PageX(m_CurrentPage));
        }

        // ---------------------------------------------------------------- layout

        float PageWidth => ((RectTransform)transform).rect.width;

        /// <summary>Sizes the content to hold the pages side by side, one view width each, and places them in order.</summary>
        void DistributePages()
        {
            var container = _screensContainer;
            int n = container.childCount;
            float step = PageWidth;
            container.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, step * n);
            var r = container.rect;
            m_ChildObjects = new GameObject[n];
            for (int i = 0; i < n; i++)
            {
                var child = container.GetChild(i);
                m_ChildObjects[i] = child.gameObject;
                child.localPosition = new Vector3(r.xMin + step * (i + 0.5f), r.center.y, child.localPosition.z);
            }
        }

        /// <summary>Content x (local to its parent) that puts page's centre on the view's centre.</summary>
        float PageX(int page)
        {
            var container = _screensContainer;
            var r = container.rect;
            float viewCentre = ((RectTransform)container.parent)?.rect.center.x ?? 0f;
            return viewCentre - (r.xMin + PageWidth * (page + 0.5f));
        }

        int NearestPage()
        {
            int n = childCount;
            if (n == 0) return 0;
            float x = _screensContainer.localPosition.x;
            int best = 0;
            for (int i = 1; i < n; i++)
                if (Mathf.Abs(PageX(i) - x) < Mathf.Abs(PageX(best) - x)) best = i;
            return best;
        }

        void SetContainerX(float x)
        {
            var p = _screensContainer.localPosition;
            _screensContainer.localPosition = new Vector3(x, p.y, p.z);
        }

        void SetPage(int page)
        {
            if (page == m_CurrentPage) return;
            m_CurrentPage = page;
            m_OnSelectionPageChangedEvent.Invoke(page);
        }

        // ---------------------------------------------------------------- paging

        /// <summary>Moves to the page at transitionSpeed; out-of-range indices are ignored.</summary>
        public void GoToScreen(int screenIndex)
        {
            EnsureInitialised();
            if (screenIndex < 0 || screenIndex >= childCount) return;
            m_OnSelectionChangeStartEvent.Invoke();
            SetPage(screenIndex);
            m_LerpTargetX = PageX(screenIndex);
            m_Lerp = true;
        }

        /// <summary>Shows the page at once, without the move.</summary>
        public void ForceGoToScreen(int screenIndex)
        {
            EnsureInitialised();
            if (screenIndex < 0 || screenIndex >= childCount) return;
            m_Lerp = false;
            SetPage(screenIndex);
            SetContainerX(PageX(screenIndex));
        }

        void Update()
        {
            if (!m_Lerp || _screensContainer == null) return;
            if (m_ScrollRect != null) m_ScrollRect.velocity = Vector2.zero;
            float x = _screensContainer.localPosition.x;
            x = Mathf.Lerp(x, m_LerpTargetX, transitionSpeed * Time.deltaTime);
            if (Mathf.Abs(x - m_LerpTargetX) < 0.1f)
            {
                SetContainerX(m_LerpTargetX);
                m_Lerp = false;
                m_OnSelectionChangeEndEvent.Invoke(m_CurrentPage);
                return;
            }
            SetContainerX(x);
        }

        public void OnBeginDrag(PointerEventData eventData) => m_Lerp = false;

        /// <summary>A drag ends on the page nearest to where the content was left.</summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (childCount == 0) return;
            GoToScreen(NearestPage());
        }

        // ---------------------------------------------------------------- pages added and removed

        /// <summary>Adds a page at the end; the shown page stays.</summary>
        public void AddChild(GameObject GO)
        {
            if (GO == null || _screensContainer == null) return;
            EnsureInitialised();
            GO.transform.SetParent(_screensContainer, false);
            DistributePages();
            m_Lerp = false;
            SetContainerX(PageX(m_CurrentPage));
        }

        /// <summary>Takes the page at index out of the content (it becomes a root object); the shown page stays within range.</summary>
        public void RemoveChild(int index, out GameObject ChildRemoved)
        {
            ChildRemoved = null;
            EnsureInitialised();
            if (index < 0 || index >= childCount) return;
            var child = _screensContainer.GetChild(index);
            child.SetParent(null, false);
            ChildRemoved = child.gameObject;
            DistributePages();
            m_Lerp = false;
            if (m_CurrentPage > childCount - 1) SetPage(Mathf.Max(0, childCount - 1));
            SetContainerX(PageX(m_CurrentPage));
        }
    }
}
