/*
 * A singleton database of PartCustomData entries; all of its behavior comes from
 * PartCustomDataBase.
 */
using DAO;
using UnityEngine;


namespace Bus.DAO
{
    public class ChestCustomDataBase : PartCustomDataBase< ChestCustomDataBase >
    {}
}
