using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handling the experiment for the MainMenuButtons in the EndRun screen, configuration stored in remote config
/// Ordering of buttons, should make sure, that mp button is not always the first option.
/// </summary>
public class GUIMainMenuButtonsTest : MonoBehaviour
{
    [SerializeField] private Transform m_multiplayerButton;
    [SerializeField] private Transform[] m_menuButtons;

    bool m_MPbuttonEnabled;
    public bool ButtonEnabled { get { return GetButtonByName("Multiplayer").gameObject.active; } }

    void Start()
    {
        string orderButtonMenu = AlbeTix.BxRemoteConfig.instance.GetStringProperty("order_button_menu", string.Empty);

        if (string.IsNullOrEmpty(orderButtonMenu))
        {
            // Server Input missing
            orderButtonMenu = FilePlayerPrefs.GetString("order_button_menu", string.Empty);
        }
        else
        {
            // Server Input: Save local
            FilePlayerPrefs.SetString("order_button_menu", orderButtonMenu);
        }

        // Randomizing happens only when neither the server nor earlier prefs gave an order, and
        // the result is saved so the player keeps seeing the same order.
        if (orderButtonMenu.Equals(string.Empty))
        {
            // No input, so randomize
            List<Transform> availableButtons = new List<Transform>(m_menuButtons);
            while (availableButtons.Count != 0)
            {
                Transform button = availableButtons[UnityEngine.Random.Range(0, availableButtons.Count)];
                orderButtonMenu += button.name;

                // This separator goes after every name but the last, so three buttons give
                // "A;B;C".
                if (availableButtons.Count > 1)
                {
                    orderButtonMenu += ";";
                }

                availableButtons.Remove(button);
            }

            FilePlayerPrefs.SetString("order_button_menu", orderButtonMenu);
        }

        // A name that matches no button is skipped, since a null from GetButtonByName would throw on
        // SetSiblingIndex.
        string[] indices = orderButtonMenu.Split(';');

        for (int i = 0; i < indices.Length; ++i)
        {
            // Sibling index i puts the button at position i in its parent, so the order in the
            // string becomes the menu order.
            Transform orderedButton = GetButtonByName(indices[i]);
            if (orderedButton != null)
            {
                orderedButton.SetSiblingIndex(i);
            }
        }

        // multiplayer buttons active or not, depending on the remote config
        GetButtonByName("Multiplayer").gameObject.SetActive(Application.isEditor || Debug.isDebugBuild || Singleton<FirebaseRemoteConfigManager>.Instance.GetValueBool("multiplayer_enabled"));
        GetButtonByName("Endless").gameObject.SetActive(Application.isEditor || Debug.isDebugBuild || AlbeTix.BxRemoteConfig.instance.GetIntProperty("endless_enabled", 1) == 1);
        GetButtonByName("Levels").gameObject.SetActive(Application.isEditor || Debug.isDebugBuild || AlbeTix.BxRemoteConfig.instance.GetIntProperty("levels_enabled", 1) == 1);

        // Snake shows if either remote config source enables it; its default in BxRemoteConfig is
        // 0, unlike the other modes.
        GetButtonByName("Snake").gameObject.SetActive(Application.isEditor || Debug.isDebugBuild || AlbeTix.BxRemoteConfig.instance.GetIntProperty("minigame_snake_enabled", 0) == 1 || Singleton<FirebaseRemoteConfigManager>.Instance.GetValueBool("minigame_snake_enabled"));
    }

    private Transform GetButtonByName(string name)
    {
        foreach (Transform button in m_menuButtons)
        {
            // The match is a case-insensitive substring test and the first hit wins, so a name
            // contained in several button names picks the earliest array entry.
            if (button.name.Contains(name, StringComparison.OrdinalIgnoreCase))
            {
                return button;
            }
        }

        return null;
    }
}
