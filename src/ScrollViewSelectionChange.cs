using System;
using UnityEngine.Events;

/// <summary>
/// ScrollViewController's selection event, wired in the inspector. Raised with (selected,
/// selectedIndex); the controller stores the new index first, so both carry it.
/// </summary>
[Serializable]
public class ScrollViewSelectionChange : UnityEvent<int, int>
{
}
