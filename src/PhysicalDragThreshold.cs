using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scales the UI drag threshold by screen density so a drag needs the same physical distance on
/// every device.
/// </summary>
public class PhysicalDragThreshold : MonoBehaviour
{
    private const float inchToCm = 2.54f;
    [SerializeField]
    private EventSystem eventSystem;

    //This variable enforces a minimum physical distance for a UI draggable thing to be dragged. 
    [SerializeField]
    private float _dragThresholdCM = .5f;

    // Use this for initialization
    private void Start()
    {
        if (this.eventSystem == null)
        {
            this.eventSystem = EventSystem.current;
        }
        SetDragThreshold();
    }

    private void SetDragThreshold()
    {
        if (eventSystem != null)
        {
            // Centimetres to pixels: 0.5 cm at 326 dpi gives 0.5 * 326 / 2.54 = 64 pixels. If
            // Screen.dpi reports 0, the threshold becomes 0.
            eventSystem.pixelDragThreshold = (int)(_dragThresholdCM * Screen.dpi / inchToCm);
        }
    }
}
