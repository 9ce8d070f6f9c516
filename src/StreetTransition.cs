/*
 * Decides which street pieces can join two environment types, and ranks how well each one fits.
 * EnviromentType holds a style mask for each of two cities, stored in an EnviromentStyleDef, plus
 * a lane-width mask. It supports set-style add and remove, containment, value equality, hashing
 * and ordering. StreetTransition.Match checks its own in and out types against a queried pair,
 * optionally reversed. It then scores the match from its own masks, and the implicit conversion
 * hands out the attached StreetController.
 */
using System;
using UnityEngine;

public class StreetTransition : ScriptableObject
{
    [SerializeField]
    public EnviromentType typesInEnv;
    [SerializeField]
    public EnviromentType typesOutEnv;
    public StreetController streetController;

    public bool bothWays;

    [SerializeField, BitMask(typeof(GameModeFlags))]
    public GameModeFlags gameModeFlags;

    /// <summary>
    /// Returns 0 when neither direction matches. Otherwise it returns the summed CountFlags results
    /// over every style slot and lane mask of this transition's own in and out types. The score
    /// therefore depends only on how this transition is defined, not on the queried types.
    /// </summary>
    public int Match(EnviromentType _in, EnviromentType _out)
    {
        bool match = typesInEnv.Contains(_in) && typesOutEnv.Contains(_out);
        // The swapped check runs only when the forward check failed and bothWays is set, so _in
        // may match typesOutEnv and _out may match typesInEnv.
        if (!match && bothWays)
        {
            match |= typesInEnv.Contains(_out) && typesOutEnv.Contains(_in);
        }
        int priority = 0;
        if (match)
        {
            for (int i = typesInEnv.style.Length - 1; i >= 0; i--)
            {
                priority += (int)((uint)typesInEnv.style[i]).CountFlags();
            }
            priority += (int)((uint)typesInEnv.lanes).CountFlags();
            for (int i = typesOutEnv.style.Length - 1; i >= 0; i--)
            {
                priority += (int)((uint)typesOutEnv.style[i]).CountFlags();
            }
            priority += (int)((uint)typesOutEnv.lanes).CountFlags();
        }
        return priority;
    }

    /// <summary>
    /// Lets a transition be used where a StreetController is expected. On a ScriptableObject, the
    /// null test uses Unity's overloaded equality, so a destroyed asset also yields null.
    /// </summary>
    public static implicit operator StreetController(StreetTransition t)
    {
        if (t == null)
        {
            return null;
        }
        return t.streetController;
    }

    public bool Equals(StreetTransition other)
    {
        bool result;

        // Because this is a Unity object, this != null can be false for a destroyed instance. In
        // that case the result depends only on whether other also compares as null.
        if (this != null)
        {
            if (other != null)
            {
                // The environment types are compared by value through EnviromentType.Equals, not
                // by reference.
                result = this.typesInEnv.Equals(other.typesInEnv)
                    && this.typesOutEnv.Equals(other.typesOutEnv)
                    && this.streetController.Equals(other.streetController)
                    && this.bothWays == other.bothWays
                    && this.gameModeFlags.Equals(other.gameModeFlags);

            }
            else
            {
                result = false;
            }
        }
        else
        {
            if (other == null)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }

        return result;
    }
}

/// <summary>
/// Holds one style mask per city behind an int indexer: slot 0 is the generic mask and slot 1 the
/// Rio mask. Any other index throws IndexOutOfRangeException, and Length reports 2 for callers that
/// loop over slots.
/// </summary>
[System.Serializable]
public class EnviromentStyleDef
{
    [SerializeField, BitMask(typeof(EnviromentStyleGeneric))]
    private EnviromentStyle m_styleMaskGeneric;
    [SerializeField, BitMask(typeof(EnviromentStyleRio))]
    private EnviromentStyle m_styleMaskRio;

    public int this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return (int)m_styleMaskGeneric;
                case 1: return (int)m_styleMaskRio;
                default: throw new IndexOutOfRangeException();
            }
        }
        set
        {
            switch (index)
            {
                case 0: m_styleMaskGeneric = (EnviromentStyle)value; break;
                case 1: m_styleMaskRio = (EnviromentStyle)value; break;
                default: throw new IndexOutOfRangeException();
            }
        }
    }

    public int Length => 2;

    /// <summary>
    /// Produces one "City: flags" line for each non-zero mask, with a newline only when both are
    /// present. It returns an empty string when both masks are zero.
    /// </summary>
    public override string ToString()
    {
        string result = string.Empty;

        if ((int)m_styleMaskGeneric != 0)
        {
            result += string.Format("{0}: {1}", EnviromentCity.Generic, (EnviromentStyleGeneric)m_styleMaskGeneric);
            if ((int)m_styleMaskRio != 0)
            {
                result += "\n";
            }
        }
        if ((int)m_styleMaskRio != 0)
        {
            result += string.Format("{0}: {1}", EnviromentCity.Rio, (EnviromentStyleRio)m_styleMaskRio);
        }

        return result;
    }
}

[System.Serializable]
public class EnviromentType : IEquatable<EnviromentType>, IComparable<EnviromentType>
{
    [SerializeField]
    private EnviromentStyleDef m_style;
    [SerializeField, BitMask(typeof(EnviromentLaneWidth))]
    private EnviromentLaneWidth m_lanes;

    public EnviromentType()
    {
        m_style = new EnviromentStyleDef();
        m_lanes = EnviromentLaneWidth.None;
    }

    /// <summary>
    /// A null m_style is replaced with an empty definition on read, so callers of style never see
    /// null.
    /// </summary>
    public EnviromentStyleDef style
    {
        get
        {
            if (m_style == null)
            {
                m_style = new EnviromentStyleDef();
            }
            return m_style;
        }
        set => m_style = value;
    }

    public EnviromentLaneWidth lanes
    {
        get => m_lanes;
        set => m_lanes = value;
    }

    /// <summary>
    /// These int overloads take a 1-based city number: 1 reads slot 0, 2 reads slot 1, and 0
    /// throws. The enum overloads below use the enum value directly as the slot.
    /// </summary>
    public bool ContainsCity(int v)
    {
        return style[v - 1] != 0;
    }
    public bool ContainsStyle(int c, int s)
    {
        return (style[c - 1] & s) != 0;
    }
    public bool ContainsLanes(int v)
    {
        return ((int)lanes & v) != 0;
    }

    public bool ContainsCity(EnviromentCity v)
    {
        return style[(int)v] != 0;
    }
    public bool ContainsStyle(EnviromentCity c, EnviromentStyle s)
    {
        return (style[(int)c] & (int)s) != 0;
    }
    public bool ContainsLanes(EnviromentLaneWidth v)
    {
        return (lanes & v) != 0;
    }



    /// <summary>
    /// A zero value counts as contained, so an empty mask on the other side matches anything.
    /// Otherwise any shared bit is enough: flags 0b0110 with value 0b0011 gives true.
    /// </summary>
    private bool HasFlag(uint flags, uint value)
    {
        if (value == 0)
        {
            return true;
        }

        return (flags & value) != 0;
    }

    private bool ContainsStyles(EnviromentStyleDef otherStyle)
    {
        bool r = true;
        // The loop stops at the first slot whose mask fails HasFlag.
        for (int i = 0; r && i < style.Length; i++)
        {
            r = r && HasFlag((uint)style[i], (uint)otherStyle[i]);
        }
        return r;
    }

    private bool EqualsStyles(EnviromentStyleDef otherStyle)
    {
        bool r = true;
        for (int i = 0; r && i < style.Length; i++)
        {
            r = r && (style[i] == otherStyle[i]);
        }
        return r;
    }

    private int CompareStyles(EnviromentStyleDef otherStyle)
    {
        int r = 0;
        // Slots are walked from the last to the first using unsigned comparison, so the Rio mask
        // decides before the generic mask. The first slot that differs sets the sign.
        for (int i = style.Length - 1; r == 0 && i >= 0; i--)
        {
            if ((uint)style[i] > (uint)otherStyle[i])
            {
                r = 1;
            }
            else if ((uint)style[i] < (uint)otherStyle[i])
            {
                r = -1;
            }
        }
        return r;
    }

    /// <summary>
    /// If this lanes mask is 0 and other.lanes is non-zero, the result is false. If other.lanes is
    /// 0, lanes never blocks the match.
    /// </summary>
    public bool Contains(EnviromentType other)
    {
        return this.ContainsStyles(other.style)
            && this.HasFlag((uint)lanes, (uint)other.lanes);
    }

    public bool Contains(EnviromentStyleDef other)
    {
        return this.ContainsStyles(other);
    }

    public void AddStyle(EnviromentCity aCity, Enum aStyle)
    {
        style[(int)aCity] |= Convert.ToInt32(aStyle);
    }

    public void AddStyle(EnviromentCity aCity, int aStyle)
    {
        style[(int)aCity] |= aStyle;
    }

    public void Add(EnviromentCity aCity, Enum aStyle, EnviromentLaneWidth aLane)
    {
        style[(int)aCity] |= Convert.ToInt32(aStyle);
        lanes |= aLane;
    }

    public void Add(EnviromentType other)
    {
        for (int i = 0; i < style.Length; i++)
        {
            style[i] |= other.style[i];
        }
        m_lanes |= other.m_lanes;
    }

    public void Remove(EnviromentType other)
    {
        for (int i = 0; i < style.Length; i++)
        {
            // Clears only the bits present in other, leaving the rest of each mask intact.
            style[i] &= ~other.style[i];
        }
        lanes &= ~other.lanes;
    }

    public bool Equals(EnviromentType other)
    {
        return this.EqualsStyles(other.style) && (this.lanes == other.lanes);
    }

    public override bool Equals(object other)
    {
        if (other is EnviromentType)
        {
            EnviromentType obj = (EnviromentType)other;
            return this.EqualsStyles(obj.style) && (this.lanes == obj.lanes);
        }
        return false;
    }

    public override int GetHashCode()
    {
        int hashCode = 486187739;
        // Reading style.Length in the loop condition creates m_style if it is null, so the direct
        // m_style[i] read that follows is safe. The hash uses the same fields as Equals, which
        // keeps the two consistent.
        for (int i = 0; i < style.Length; i++)
        {
            hashCode = hashCode * 7 + m_style[i].GetHashCode();
        }
        hashCode = hashCode * 7 + m_lanes.GetHashCode();
        return hashCode;
    }

    public static bool operator ==(EnviromentType env1, EnviromentType env2)
    {
        // The reference check comes first, so two nulls are equal and a null never reaches Equals.
        return ReferenceEquals(env1, env2)
            || (!ReferenceEquals(env1, null) && !ReferenceEquals(env2, null) && env1.Equals(env2));
    }

    public static bool operator !=(EnviromentType env1, EnviromentType env2)
    {
        return !(env1 == env2);
    }

    public int CompareTo(object obj)
    {
        if (obj is EnviromentType)
        {
            var streetTypes = obj as EnviromentType;
            return CompareTo(streetTypes);
        }

        // Anything that is not an EnviromentType, including null, makes this instance sort after
        // it.
        return 1;
    }

    /// <summary>
    /// Orders first by the lane mask read as a signed int, then by style slots. For example, with
    /// equal lanes, a larger Rio mask wins regardless of the generic mask.
    /// </summary>
    public int CompareTo(EnviromentType other)
    {
        if ((int)lanes > (int)other.lanes)
        {
            return 1;
        }

        if ((int)lanes < (int)other.lanes)
        {
            return -1;
        }

        return CompareStyles(other.style);
    }

    public static bool operator >(EnviromentType env1, EnviromentType env2)
    {
        return env1.CompareTo(env2) > 0;
    }

    public static bool operator <(EnviromentType env1, EnviromentType env2)
    {
        return env1.CompareTo(env2) < 0;
    }
}
