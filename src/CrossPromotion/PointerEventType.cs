/*
 * Internal names for pointer events: press down, release, and click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CrossPromotion
{
    internal enum PointerEventType
    {
        PointerDown,
        PointerUp,
        Click
    }
}
