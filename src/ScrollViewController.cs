/*
 * Lays out a horizontal carousel inside a ScrollRect and keeps whichever item sits at the
 * horizontal centre selected, scaling it up and reporting each change through
 * m_onSelectionChanged. Initialize builds one pivot per prefab in itemList. Each pivot holds a
 * clear clickable Image and the instantiated item. m_itemImages stores those Images, and each
 * Image's parent is the pivot whose anchoredPosition the centring and snapping maths read.
 * Snapping runs in Update and is driven by m_isSnapping, m_snapStartPosition and
 * m_snapEndPosition, which drag, click, ForceSnap and overscroll set. Initialize must run before
 * any other member touches m_itemImages or m_scrollRect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;

public class ScrollViewController : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Initialize overwrites this with 150 by 150 before any layout uses it.
    /// </summary>
    [SerializeField] Vector2 m_spriteSize = new Vector2(62, 62);
    [SerializeField] Vector3 m_selectedScale = new Vector3(250, 250, 250);
    [SerializeField] Vector3 m_unselectedScale = new Vector3(150, 150, 150);
    [SerializeField] float m_selectedOffset = -5;

    [SerializeField] float m_snapSpeed = 1;

    /// <summary>
    /// -1 means nothing is selected, so SetSelectedIndex treats any valid index as a change.
    /// </summary>
    int m_selectedIndex = -1;

    /// <summary>
    /// The setter writes the field directly, without the scaling, raycast and callback work that
    /// SetSelectedIndex does.
    /// </summary>
    public int selectedIndex { get { return m_selectedIndex; } set { m_selectedIndex = value; } }

    /// <summary>
    /// When false, the owner must call Initialize itself before the view is used.
    /// </summary>
    [SerializeField]
    bool m_initializeOnStart = true;



    [Serializable]
    public class ScrollIcon
    {
        public int id;
        public Sprite sprite;

        public ScrollIcon(int id, Sprite sprite)
        {
            this.id = id;
            this.sprite = sprite;
        }
    }

    [SerializeField]
    private ScrollIcon[] m_boardIcons;
    [SerializeField]
    float m_imageOverlap;

    ScrollRect m_scrollRect;
    [SerializeField]
    Image[] m_itemImages;
    /// <summary>
    /// Half the reference screen width in content units; an item whose anchored x equals this sits
    /// in the middle of the view when the content is not scrolled.
    /// </summary>
    [SerializeField]
    float centerPoint;

    /// <summary>
    /// Snap target and start, as horizontalNormalizedPosition values (0 at the left end, 1 at the
    /// right); the start only scales the step size in Update.
    /// </summary>
    [SerializeField]
    float m_snapEndPosition;
    [SerializeField]
    float m_snapStartPosition;
    [SerializeField]
    bool m_isSnapping;
    /// <summary>
    /// An item counts as centred while its distance from centerPoint is under this, which is 75
    /// after Initialize.
    /// </summary>
    float halfSpriteSize;
    /// <summary>
    /// World position of the object named GUI Camera, read once in Initialize; MoveTowardsRoutine
    /// moves targets towards it.
    /// </summary>
    Vector3 m_cameraPosition;

    [SerializeField]
    private ScrollViewSelectionChange m_onSelectionChanged;
    public ScrollViewSelectionChange OnSelectionChanged { get { return m_onSelectionChanged; } set { m_onSelectionChanged = value; } }

    public GameObject[] itemList;

    [SerializeField]
    Vector3 itemRotation;

    [SerializeField]
    Vector3 itemPosition;

    /// <summary>
    /// Scratch values for the snap target: the selected item's and the last item's anchored
    /// positions.
    /// </summary>
    Vector3 firstPosition;
    Vector3 lastPosition;

    public void Start()
    {
        if (m_initializeOnStart)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Destroys each pivot, which takes its clear Image and its item with it. Unity removes them at
    /// the end of the frame, and m_itemImages keeps referring to them until Initialize builds a new
    /// array.
    /// </summary>
    public void DestroyElements()
    {

        for (int i = 0, length = m_itemImages.Length; i < length; i++)
        {
            Destroy(m_itemImages[i].transform.parent.gameObject);
        }

    }


    public void Initialize()
    {

        m_cameraPosition = GameObject.Find("GUI Camera").transform.position;

        m_spriteSize = Vector2.one * 150;

        m_scrollRect = GetComponent<ScrollRect>();
        halfSpriteSize = m_spriteSize.x * 0.5f;
        centerPoint = Globals.SCREEN_HEIGHT * ((float)Screen.width / (float)Screen.height) * 0.5f;

        int length = itemList.Length;

        Vector2 initialPosition = Vector2.zero;
        // Items start at x = centerPoint and step by sprite width minus overlap. The content is
        // that span plus centerPoint on each side, so the first and last items can reach the
        // centre. With 5 items, overlap 30 and centerPoint 640, items sit at 640, 760 … 1120, and
        // the content is 150·4 + 1280 − 30·4 = 1760 wide.
        initialPosition.x = centerPoint;

        // Initial expected content size
        m_scrollRect.content.sizeDelta = Vector2.right * (m_spriteSize.x * (length - 1) + centerPoint * 2 - m_imageOverlap * (length - 1)) * 1.0f;

        m_itemImages = new Image[length];
        for (int i = 0; i < length; i++)
        {

            // A plain GameObject; the Image added below brings its own RectTransform, which is why
            // the cast to RectTransform comes after AddComponent<Image>.
            GameObject pivotImageObject = new GameObject();
            GameObject itemObject = Instantiate(itemList[i]);
            RectTransform pivotPoint = new GameObject(itemObject.name + " Pivot").AddComponent<RectTransform>();

            pivotImageObject.SetLayerRecursive("UI");
            itemObject.SetLayerRecursive("UI");

            var pivotImage = pivotImageObject.AddComponent<Image>();
            pivotImage.color = Color.clear;

            var pivotTransform = pivotImageObject.transform as RectTransform;
            var itemTransform = itemObject.AddComponent<RectTransform>();


            // The clear Image is the click target; OnElementClicked treats the parent of the
            // object it is given as the pivot.
            pivotImageObject.AddComponent<ClickEventTrigger>().callback += OnElementClicked;

            pivotPoint.SetParent(m_scrollRect.content, false);
            pivotPoint.anchoredPosition = initialPosition;

            // Anchors the pivot at the vertical middle of the content's left edge, so
            // anchoredPosition.x is measured from the left side, on the same axis as centerPoint.
            pivotPoint.anchorMax = Vector2.up * 0.5f;
            pivotPoint.anchorMin = Vector2.up * 0.5f;

            pivotTransform.SetParent(pivotPoint, false);
            itemTransform.SetParent(pivotPoint, false);

            pivotTransform.localPosition = Vector3.zero;
            itemTransform.localPosition = itemPosition;

            itemTransform.localEulerAngles = itemRotation;

            pivotTransform.anchorMax = new Vector2(0.5f, 0.5f);
            pivotTransform.anchorMin = new Vector2(0.5f, 0.5f);

            itemTransform.anchorMax = new Vector2(0.5f, 0.5f);
            itemTransform.anchorMin = new Vector2(0.5f, 0.5f);

            // Every item starts at the unselected scale; SetSelectedIndex animates the clear Image
            // between the two scales.
            pivotTransform.localScale = m_unselectedScale;
            pivotTransform.sizeDelta = Vector2.one;

            itemTransform.localScale = m_unselectedScale;
            itemTransform.sizeDelta = Vector2.one;


            initialPosition.x += (this.m_spriteSize.x - m_imageOverlap) * 1.0f;

            m_itemImages[i] = pivotImage;

        }

    }


    /// <summary>
    /// Deselects the old index, then selects the new one; either step is skipped when its index is
    /// out of range, so -1 clears the selection. Out-of-range values are still stored and reported,
    /// and a repeated index does nothing.
    /// </summary>
    public void SetSelectedIndex(int selected)
    {
        if (selected != m_selectedIndex)
        {

            if (m_selectedIndex >= 0 && m_selectedIndex < m_itemImages.Length)
            {
                // Stopping the running scale routines first keeps an earlier animation from
                // fighting this one.
                m_itemImages[m_selectedIndex].StopAllCoroutines();
                m_itemImages[m_selectedIndex].StartCoroutine(ScaleRoutine(m_itemImages[m_selectedIndex].transform, m_unselectedScale, 0.15f, false));
                m_itemImages[m_selectedIndex].raycastTarget = true;
                m_itemImages[m_selectedIndex].transform.SetLocalPositionZ(0);
            }

            if (selected >= 0 && selected < m_itemImages.Length)
            {
                m_itemImages[selected].StopAllCoroutines();
                m_itemImages[selected].StartCoroutine(ScaleRoutine(m_itemImages[selected].transform, m_selectedScale, 0.25f, false));
                // Moves the selected Image last among its siblings under the pivot and turns off
                // its raycasts, so it takes no clicks until it is deselected.
                m_itemImages[selected].rectTransform.SetAsLastSibling();
                m_itemImages[selected].raycastTarget = false;
                m_itemImages[selected].transform.SetLocalPositionZ(m_selectedOffset);
            }

            int previousIndex = m_selectedIndex;
            m_selectedIndex = selected;

            if (m_onSelectionChanged != null)
            {
                // The second argument carries the index that was selected before this change.
                m_onSelectionChanged.Invoke(selected, previousIndex);
            }
        }
    }

    /// <summary>
    /// Picks the first item whose on-screen x (its anchored x plus the content offset) lies within
    /// halfSpriteSize of centerPoint. For example, a content offset of −240 and an item at 880 give
    /// 880 − 640 − 240 = 0, so that item is chosen. If no item is close enough, the selection stays
    /// as it was.
    /// </summary>
    public void OnValueChanged(Vector2 pos)
    {

        int selected = m_selectedIndex;

        int length = m_itemImages.Length;
        for (int i = 0; i < length; i++)
        {
            RectTransform itemTransform = m_itemImages[i].transform.parent as RectTransform;
            if (Mathf.Abs(itemTransform.anchoredPosition.x - centerPoint + m_scrollRect.content.anchoredPosition.x) < halfSpriteSize)
            {
                selected = i;
                break;
            }
        }

        SetSelectedIndex(selected);

        // Outside 0..1 the content is overscrolled past an end, so the velocity is damped and a
        // snap back to that end begins.
        if (m_scrollRect.horizontalNormalizedPosition < 0)
        {
            m_scrollRect.velocity *= 0.35f;
            m_snapStartPosition = m_scrollRect.horizontalNormalizedPosition;
            m_snapEndPosition = 0;
            m_isSnapping = true;
        }
        else if (m_scrollRect.horizontalNormalizedPosition > 1)
        {
            m_scrollRect.velocity *= 0.35f;
            m_snapStartPosition = m_scrollRect.horizontalNormalizedPosition;
            m_snapEndPosition = 1;
            m_isSnapping = true;
        }

    }

    /// <summary>
    /// Lerps localScale from its current value to targetScale over time seconds. The last pass runs
    /// with percent at or above 1, which Vector3.Lerp clamps, so the scale ends exactly on the
    /// target.
    /// </summary>
    IEnumerator ScaleRoutine(Transform target, Vector3 targetScale, float time, bool unscaledTime)
    {

        float percent = 0;
        float elapsed = 0;
        Vector3 startScale = target.localScale;
        while (percent < 1)
        {

            percent = elapsed / time;
            target.localScale = Vector3.Lerp(startScale, targetScale, percent);

            if (percent < 1)
            {
                yield return null;
                elapsed += (unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }

        }
    }

    /// <summary>
    /// Uses the same timing as ScaleRoutine, easing localPosition back to zero.
    /// </summary>
    IEnumerator ResetPositionRoutine(Transform target, float time, bool unscaledTime)
    {

        float percent = 0;
        float elapsed = 0;
        Vector3 startPosition = target.localPosition;
        while (percent < 1)
        {

            percent = elapsed / time;
            target.localPosition = Vector3.Lerp(startPosition, Vector3.zero, percent);

            if (percent < 1)
            {
                yield return null;
                elapsed += (unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }

        }
    }

    /// <summary>
    /// Starts from the parent's world position and moves the target up to distance units towards
    /// the camera position captured in Initialize; MoveTowards never carries it past that point.
    /// </summary>
    IEnumerator MoveTowardsRoutine(Transform target, Vector3 refPosition, float distance, float time, bool unscaledTime)
    {

        float percent = 0;
        float elapsed = 0;
        Vector3 startPosition = target.parent.position;
        Vector3 targetPosition = Vector3.MoveTowards(startPosition, m_cameraPosition, distance);

        while (percent < 1)
        {

            percent = elapsed / time;
            target.position = Vector3.Lerp(startPosition, targetPosition, percent);

            if (percent < 1)
            {
                yield return null;
                elapsed += (unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }

        }
    }

    /// <summary>
    /// Starts a snap towards the clicked item and leaves m_selectedIndex alone. With items at 640
    /// and 1120, centerPoint 640 and a click on the item at 880, the target is 240 / 480 = 0.5.
    /// </summary>
    public void OnElementClicked(GameObject element)
    {

        RectTransform itemTransform = element.transform.parent as RectTransform;

        m_snapStartPosition = Mathf.Clamp01(m_scrollRect.horizontalNormalizedPosition);

        // Target is the item's distance from centre as a fraction of the last item's distance.
        // lastPosition is refreshed here from the last item before it is used.
        lastPosition = (m_itemImages[m_itemImages.Length - 1].transform.parent as RectTransform).anchoredPosition;
        m_snapEndPosition = Mathf.Clamp01(Mathf.Abs(itemTransform.anchoredPosition.x - centerPoint) / Mathf.Abs(lastPosition.x - centerPoint));


        m_isSnapping = true;

        Debug.Log(m_snapStartPosition + " \\ " + m_snapEndPosition + " || " + m_isSnapping);
    }

    /// <summary>
    /// Snaps to the currently selected item using the same target maths as OnElementClicked;
    /// m_selectedIndex must be within the array.
    /// </summary>
    public void ForceSnap()
    {
        RectTransform itemTransform = m_itemImages[m_selectedIndex].transform.parent as RectTransform;

        firstPosition = itemTransform.anchoredPosition;


        itemTransform = m_itemImages[m_itemImages.Length - 1].transform.parent as RectTransform;

        lastPosition = itemTransform.anchoredPosition;

        m_snapStartPosition = Mathf.Clamp01(m_scrollRect.horizontalNormalizedPosition);

        m_snapEndPosition = Mathf.Clamp01(Mathf.Abs(firstPosition.x - centerPoint) / Mathf.Abs(lastPosition.x - centerPoint));

        m_isSnapping = true;
    }

    /// <summary>
    /// Stops any snap so it does not pull against the drag; OnEndDrag restarts it.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        m_isSnapping = false;
    }

    /// <summary>
    /// While snapping, inertia at 500 or more is left to run. Once it drops below 500, the scroll
    /// is stopped and the target is set to the selected item. On later frames with zero velocity,
    /// the position moves to that target.
    /// </summary>
    private void Update()
    {
        if (m_isSnapping)
        {

            float velocity = Mathf.Abs(m_scrollRect.velocity.x);

            // The step is snapSpeed·deltaTime times the whole snap distance, clamped to
            // 0.0001..0.01 per frame. With speed 1, deltaTime 0.016 and a distance of 0.5, the
            // step is 0.008; the cap means a full 0..1 snap takes at least 100 frames.
            if (velocity == 0)
            {

                // Move
                m_scrollRect.horizontalNormalizedPosition = Mathf.MoveTowards(m_scrollRect.horizontalNormalizedPosition,
                    m_snapEndPosition,
                    Mathf.Clamp(m_snapSpeed * Time.deltaTime * Mathf.Abs(m_snapStartPosition - m_snapEndPosition), 0.0001f, 0.01f));

                // MoveTowards lands exactly on the target, so this test ends the snap.
                if (Mathf.Abs(m_scrollRect.horizontalNormalizedPosition - m_snapEndPosition) <= Mathf.Epsilon)
                    m_isSnapping = false;

            }
            else if (velocity < 500)
            {

                m_scrollRect.velocity = Vector2.zero;

                RectTransform itemTransform = m_itemImages[m_selectedIndex].transform.parent as RectTransform;

                firstPosition = itemTransform.anchoredPosition;

                itemTransform = m_itemImages[m_itemImages.Length - 1].transform.parent as RectTransform;

                lastPosition = itemTransform.anchoredPosition;

                m_snapStartPosition = Mathf.Clamp01(m_scrollRect.horizontalNormalizedPosition);

                m_snapEndPosition = Mathf.Clamp01(Mathf.Abs(firstPosition.x - centerPoint) / Mathf.Abs(lastPosition.x - centerPoint));

            }
        }
    }

    /// <summary>
    /// Hands control to Update, which waits for the inertia to drop below 500 before it picks a
    /// target.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        m_isSnapping = true;
    }

}
