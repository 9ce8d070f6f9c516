using System;
using UnityEngine.Events;

/// <summary>
/// ScrollViewController's selection event, wired in the inspector. Raised with (selected,
/// previous): the new index and the one selected before it.
/// </summary>
[Serializable]
public class ScrollViewSelectionChange : UnityEvent<int, int>
{
}
