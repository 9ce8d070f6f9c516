/*
 * Switches its own object off in Awake, keeping it inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeGameMultiplayerTest : MonoBehaviour
{
    [SerializeField]
    Text m_text;

    void Awake()
    {
        gameObject.SetActive(false);
    }
}
