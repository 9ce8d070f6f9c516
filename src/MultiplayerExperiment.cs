/*
 * Locks or unlocks the Levels and Endless buttons based on a remotely configured count of
 * multiplayer starts. ServerValue fixes that threshold on its first read and caches it in
 * FilePlayerPrefs. SetStateButtons compares Configuration.multiplayerStartedCount with the
 * threshold, sets one material on each listed button, and, when locked, redirects clicks to a
 * popup. The unlock popup is guarded by a saved flag, so it shows only while that flag is still 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ButtonComponents
{
    public Image m_bg;
    public Image m_icon;
    public Text m_text;
    public Button m_btnComponent;
}

public class GUILevelsEndlessLockTest : MonoBehaviour
{
    [SerializeField] private List<ButtonComponents> m_buttons;
    [SerializeField] private Material m_lockMaterial;
    [SerializeField] private Material m_UnlockMaterial;

    /// <summary>
    /// The first read stores the remote value as an int, or 0 if "MultiplayerFirstIngameEntry"
    /// already exists, so the gate stays off in that case. Later reads return the cached number.
    /// </summary>
    public static int ServerValue
    {
        get
        {
            if (!FilePlayerPrefs.HasKey("multiplayer_only_value"))
            {
                int value = (int)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueLong("multiplayer_only_enabled");

                if (FilePlayerPrefs.HasKey("MultiplayerFirstIngameEntry"))
                {
                    FilePlayerPrefs.SetInt("multiplayer_only_value", 0);
                    
                    return 0;
                }
                else
                {
                    FilePlayerPrefs.SetInt("multiplayer_only_value", value);

                    return value; 
                }
            }

            return FilePlayerPrefs.GetInt("multiplayer_only_value", 0);
        }
    }

    void Start()
    {

    }

    public bool ActiveLogic()
    {
        return ServerValue > 0;
    }

    public bool CheckLevelsEndlessUnlock()
    {
        int multiplayerStarted = Configuration.multiplayerStartedCount;

        // For example, a threshold of 3 with 2 multiplayer starts gives false, which means locked.
        return multiplayerStarted >= ServerValue;
    }

    public void SetStateButtons()
    {
        bool unlocked = CheckLevelsEndlessUnlock();

        Material material = unlocked ? m_UnlockMaterial : m_lockMaterial;

        for (int i = m_buttons.Count - 1; i >= 0; i--)
        {
            var button = m_buttons[i];

            button.m_bg.material = material;
            button.m_icon.material = material;
            button.m_text.material = material;

            // Unlocked buttons keep their existing listeners. Locked ones lose all of them first,
            // so a click only opens the locked popup.
            if (!unlocked)
            {
                button.m_btnComponent.onClick.RemoveAllListeners();
                button.m_btnComponent.onClick.AddListener(() => { ShowPopUpLevelsEndlessLocked(); });
            }
        }
    }

    public void ShowPopUpLevelsEndlessUnlock()
    {
        if (FilePlayerPrefs.GetInt("LevelsEndlessUnlocked", 0) == 0)
        {
            UI.GUIManager.instance.ShowPopup(32, "index", 5);
            UI.GUISubGUIBase.PutExtra(UI.GUIManager.instance.currentGUI, "descriptionId", "guiEndlessLevelsUnlocked_lbl");
            
            FilePlayerPrefs.SetInt("LevelsEndlessUnlocked", 1);
        }
    }

    public void ShowPopUpLevelsEndlessLocked()
    {
        // The threshold is passed as a parameter for the popup's description text.
        object[] param = { ServerValue };
        UI.GUIManager.instance.ShowPopup(32, "index", 5);
        UI.GUISubGUIBase.PutExtra(UI.GUIManager.instance.currentGUI, "descriptionId", "guiEndlessLevelsLocked_lbl", "params", param);
    }
}
