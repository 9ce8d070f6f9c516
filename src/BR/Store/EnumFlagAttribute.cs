/*
 * Marker attribute with no members, derived from Unity's PropertyAttribute.
 */
using UnityEngine;

namespace BR.Store
{
    public class EnumFlagAttribute : PropertyAttribute
    {  }
}
