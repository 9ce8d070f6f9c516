/*
 * Shows the first N stars of a fixed set, either all at once or one after another, each waiting
 * for its Animation to finish, with an optional sound per star. Awake hides every star and caches
 * their Animation components, so each star object must have one.
 */
using System.Collections;
using BR;
using UnityEngine;

public class StarsController : MonoBehaviour
{
    [SerializeField] GameObject[] m_stars;
    private Animation[] m_animationStars;
    [SerializeField] private bool m_playSound = true;

    void Awake()
    {
        DisableAllStars();
        m_animationStars = new Animation[m_stars.Length];
        for (int i = 0; i < m_stars.Length; i++)
        {
            m_animationStars[i] = m_stars[i].GetComponent<Animation>();
        }
    }

    void ActiveStar(int number)
    {
        m_stars[number].SetActive(true);
    }

    public void SetStars(int quantity)
    {
        // Hiding everything first means a smaller quantity leaves no stars from an earlier call
        // showing.
        DisableAllStars();
        for (int i = 0; i < quantity; i++)
        {
            ActiveStar(i);
        }
    }

    public Coroutine SetStarsAnimated(int quantity)
    {
        return StartCoroutine(ActiveAnimationStars(quantity));
    }

    IEnumerator ActiveAnimationStars(int quantity)
    {
        for (int i = 0; i < quantity; i++)
        {
            // Yielding on the nested coroutine makes each star wait until the one before it stops
            // playing.
            yield return StartCoroutine(ActiveAnimationStar(i));
        }
    }

    IEnumerator ActiveAnimationStar(int number)
    {
        AnimateActiveStar(number);

        // Polls each frame until the Animation reports it has stopped.
        while (m_animationStars[number].isPlaying)
        {
            yield return null;
        }
    }

    public void AnimateActiveStar(int number)
    {
        ActiveStar(number);
        m_animationStars[number].Play();
        if (m_playSound)
        {
            // Plays once for every star shown this way, including those called directly.
            SoundManager.Instance.PlayShowStar();
        }
    }
    
    void DisableAllStars()
    {
        for (int i = 0; i < m_stars.Length; i++)
        {
            m_stars[i].SetActive(false);
        }
    }
}
