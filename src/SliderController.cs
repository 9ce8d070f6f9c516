/*
 * Drives a UI Slider directly or by a timed lerp, and reveals animated point objects as the value
 * crosses each third of the slider's max. Awake caches the range and each point's Animation.
 * m_currentPoint is the next point to reveal, starting at 1, so the point at index k-1 fires at k
 * × max / 3. The lerp methods scale the duration by the new target relative to the previous one,
 * then run from the slider's min.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Animation = UnityEngine.Animation;

public class SliderController : MonoBehaviour
{
  [SerializeField] private Slider m_slider;
  private float m_maxValue = 1;
  private float m_minValue;
  private float m_sizePart;
  [SerializeField] private float m_timeCompleteBar = 1;
  [SerializeField] private GameObject[] m_pointsAnimated;
  private Animation[] m_animationsPoints;
  private int m_currentPoint = 1;

  private void Awake()
  {
    m_slider.normalizedValue = 0;
    m_minValue = m_slider.minValue;
    m_maxValue = m_slider.maxValue;
    m_animationsPoints = new Animation[m_pointsAnimated.Length];
    for (int i = 0; i < m_pointsAnimated.Length; i++)
    {
      if (m_pointsAnimated[i] != null)
      {
        m_animationsPoints[i] = m_pointsAnimated[i].GetComponent<Animation>();
      }
    }

    // Thresholds are thirds of the max; with a max of 3 the points fire at 1, 2 and 3.
    m_sizePart = m_slider.maxValue / 3;
  }

  public float GetValue()
  {
    return m_slider.value;
  }
  public void SetValue(float value)
  {
    m_slider.value = value;
  }

  public void SetValueAnimated(float value)
  {
    m_slider.value = value;
    // The recursion reveals every threshold the value already passes, one per call; with a max of
    // 3 and a value of 2.5 starting from point 1, points 1 and 2 play and m_currentPoint ends at
    // 3.
    if (m_slider.value >= m_currentPoint * m_sizePart)
    {
      m_pointsAnimated[m_currentPoint-1].SetActive(true);
      StartCoroutine(m_animationsPoints[m_currentPoint-1].Play(false, null));
      m_currentPoint++;
      SetValueAnimated(value);
    }
  }

  public void LerpValue(float value)
  {
    // With time 1, previous max 1 and value 0.5, the duration becomes 0.5 s; if the object is
    // inactive, only the stored values change.
    m_timeCompleteBar = (value * m_timeCompleteBar) / m_maxValue;
    m_maxValue = value;
    if(!gameObject.activeSelf)
      return;

    StartCoroutine(LerpValueCoroutine());
  }

  IEnumerator LerpValueCoroutine()
  {
    float elapsed = 0.0f;
    float percentage = 0;
    while (percentage != 1)
    {
      // Unscaled time keeps the fill moving while Time.timeScale is 0.
      elapsed += Time.unscaledDeltaTime;
      percentage = elapsed / m_timeCompleteBar;
      if (percentage > 1)
      {
        percentage = 1;
      }

      m_slider.value = Mathf.Lerp(m_minValue, m_maxValue, percentage);
      yield return null;
    }
  }

  public void LerpValueAnimated(float value)
  {
    m_timeCompleteBar = (value * m_timeCompleteBar) / m_maxValue;
    m_maxValue = value;
    if(!gameObject.activeSelf)
      return;

    StartCoroutine(LerpValueCoroutine());
    StartCoroutine(CheckActiveAnimationPoints());
  }

  IEnumerator CheckActiveAnimationPoints()
  {
    // Polls each frame, revealing points as the lerped value passes them, until all points have
    // been shown.
    while (m_currentPoint < m_animationsPoints.Length + 1)
    {
      if (m_slider.value >= m_currentPoint * m_sizePart)
      {
        m_pointsAnimated[m_currentPoint-1].SetActive(true);
        StartCoroutine(m_animationsPoints[m_currentPoint-1].Play(false, null));
        m_currentPoint++;
      }
      yield return null;
    }
  }

  public void AnimatePoint(int number)
  {
    if(!gameObject.activeSelf)
      return;
    
    // number is a zero-based index; null entries come from points with no object in Awake.
    if (m_animationsPoints[number] != null)
    {
      StartCoroutine(m_animationsPoints[number].Play(false, null));
    }
  }
}
