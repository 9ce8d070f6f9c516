/*
 * When the remote flag mainmenu_buttons_random_pos is on, shuffles the menu buttons once, saves
 * the order as button names joined by semicolons, and reapplies that saved order on every later
 * start.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIRandomPositionButtons : MonoBehaviour
{
    [SerializeField]
    private Transform[] m_menuButtons;
    private void Start()
    {
        if (!Singleton<FirebaseRemoteConfigManager>.Instance.GetValueBool("mainmenu_buttons_random_pos"))
        {
            return;
        }
        string mainMenuOrder = FilePlayerPrefs.GetString("order_button_menu", string.Empty);
        if (string.IsNullOrEmpty(mainMenuOrder))
        {
            List<Transform> templist = new List<Transform>(m_menuButtons);

            // Picks a random remaining button on each pass and skips the separator for the last
            // one, so three buttons yield a string such as "B;A;C".
            while (templist.Count != 0)
            {
                Transform sel = templist[Random.Range(0, templist.Count)];
                mainMenuOrder += sel.name;
                if (templist.Count > 1)
                {
                    mainMenuOrder += ";";
                }
                templist.Remove(sel);
            }
            FilePlayerPrefs.SetString("order_button_menu", mainMenuOrder);
        }
        var splitValue = mainMenuOrder.Split(';');
        for (int i = 0; i < splitValue.Length; i++)
        {
            GetButtonByName(splitValue[i]).SetSiblingIndex(i);
        }
    }

    private Transform GetButtonByName(string name)
    {
        foreach (var item in m_menuButtons)
        {
            // Matches by substring, ignoring case, and returns the first hit in array order;
            // returns null when no button name contains the given text.
            if (item.name.Contains(name, System.StringComparison.OrdinalIgnoreCase))
            {
                return item;
            }
        }
        return null;
    }
}
