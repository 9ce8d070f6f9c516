/*
 * Adds no members; all behavior comes from GUISubGUIBase.
 */
using UI;

namespace BR.UI
{
    public class GUITransactionInfo : GUISubGUIBase
    {
    }
}
