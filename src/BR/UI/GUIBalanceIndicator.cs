/*
 * A GUIBase subclass that declares no members and adds no behaviour of its own.
 */
using Language.Components;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIBalanceIndicator : GUIBase
    {
    }
}
