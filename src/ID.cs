using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// An event id for the Messenger (also used for other uint ids, such as audio clips). A uint or any
/// enum value converts to it implicitly, so callers pass BusEvent.GameStateEvents.Lose as it is.
/// Event ids are hierarchical: the high 16 bits name a group and the low 16 bits a member of it,
/// with member 0 standing for the group itself (see IDExtensions.isa).
/// </summary>
[Serializable]
public struct ID : IEquatable<ID>
{
    [SerializeField]
    private uint m_value;

    private ID(uint value)
    {
        m_value = value;
    }

    public static implicit operator ID(uint value)
    {
        return new ID(value);
    }

    public static implicit operator ID(Enum value)
    {
        return new ID(Convert.ToUInt32(value));
    }

    public static explicit operator uint(ID id)
    {
        return id.m_value;
    }

    public static bool operator ==(ID a, ID b)
    {
        return a.m_value == b.m_value;
    }

    public static bool operator !=(ID a, ID b)
    {
        return a.m_value != b.m_value;
    }

    public bool Equals(ID other)
    {
        return m_value == other.m_value;
    }

    public override bool Equals(object obj)
    {
        return obj is ID && Equals((ID)obj);
    }

    public override int GetHashCode()
    {
        return (int)m_value;
    }

    public override string ToString()
    {
        return m_value.ToString();
    }
}

/// <summary>
/// Group tests and readable names for IDs.
/// </summary>
public static class IDExtensions
{
    private const uint MemberMask = 0xFFFF;

    /// <summary>
    /// True when id is parent, or when parent is a group id (member bits 0) and id is one of its
    /// members, e.g. every BusEvent.CollectableEvents value isa BusEvent.CollectableEvent.
    /// </summary>
    public static bool isa(this ID id, ID parent)
    {
        uint value = (uint)id, group = (uint)parent;
        if (value == group)
            return true;
        return group != 0 && (group & MemberMask) == 0 && (value & ~MemberMask) == group;
    }

    /// <summary>
    /// Name of the member of a public nested enum of T (e.g. BusEvent) whose value is id, or the
    /// number when none matches.
    /// </summary>
    public static string ToString<T>(this ID id)
    {
        string name;
        return Names<T>.byValue.TryGetValue((uint)id, out name) ? name : id.ToString();
    }

    private static class Names<T>
    {
        public static readonly Dictionary<uint, string> byValue = Collect();

        private static Dictionary<uint, string> Collect()
        {
            var names = new Dictionary<uint, string>();
            foreach (Type nested in typeof(T).GetNestedTypes(BindingFlags.Public))
            {
                if (!nested.IsEnum)
                    continue;
                foreach (object value in Enum.GetValues(nested))
                {
                    uint key = Convert.ToUInt32(value);
                    if (!names.ContainsKey(key))
                        names.Add(key, Enum.GetName(nested, value));
                }
            }
            return names;
        }
    }
}
