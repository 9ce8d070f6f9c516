using UnityEngine;
using BR.UI;

public class ShowIAPStoreButton : MonoBehaviour
{
    [SerializeField]
    private string m_valueNormalized = string.Empty;
    private float m_Timer = 0f;
    private bool m_TouchAvailable = true;
    /// <summary>
    /// Opens the IAP store focused on m_valueNormalized, or refocuses it if it is already a parent.
    /// </summary>
    public void OnClick()
    {
        if (!m_TouchAvailable)
        {
            return;
        }
        var store = GetComponentInParent<GUIIAPStore>();

        if (store == null)//Si no ha cargado la Store la carga 
        {
            UI.GUIManager.instance.ShowPopup(ConstGUI.inapStore, "focusChild", m_valueNormalized);
        }
        else//Si la store Existe solo hace focus en la respectiva opcion.
        {
            store.FocusChild(m_valueNormalized);
        }
        
        m_Timer = 0f;
        m_TouchAvailable = false; 
    }

    private void Update()
    {
        if (!m_TouchAvailable)
        {
            m_Timer += Time.deltaTime;
            // Clicks are ignored for 3 seconds after each accepted click.
            if (m_Timer > 3f)
            {
                m_TouchAvailable = true;
            }
        }
    }
}
