/*
 * Declares an empty class with no members or behavior.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class Common
    {

    }
}
