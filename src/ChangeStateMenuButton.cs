using UnityEngine;

public class ChangeStateMenuButton : MonoBehaviour
{
    [SerializeField]
    private string m_VarServer;
    public int serverPos { get; private set; } = -1;

    private void Awake()
    {
        if (string.IsNullOrEmpty(m_VarServer))
        {
            return;
        }
        // The remote value is expected as "bool;int", for example "true;2" shows the button and
        // asks for sibling index 2; any other piece count leaves the button as authored.
        string value = Singleton<FirebaseRemoteConfigManager>.Instance.GetValueString(m_VarServer);
        string[] splitValue = value.Split(';');
        if (splitValue.Length != 2)
        {
            return;
        }
        bool isEnabled = System.Convert.ToBoolean(splitValue[0]);
        // serverPos stays -1 when the key is empty or malformed, so GUIOrderButtons keeps the
        // authored order.
        serverPos = System.Convert.ToInt32(splitValue[1]);
        gameObject.SetActive(isEnabled);
    }
}
