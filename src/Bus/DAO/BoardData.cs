/*
 * Holds one board entry as two serialized asset references, a board and its icon, and a database
 * keyed by BoardType that finds an entry by id and reads that entry's asset.
 */
using DAO;
using UnityEngine;

namespace Bus.DAO
{
    [System.Serializable]
    public class BoardData : AData
    {
        [SerializeField] private Asset m_board;
        [SerializeField] private Asset m_boardIcon;

        public Board board
        {
            get { return m_board.GetAsset<Board>(); }
        }

        public GameObject boardIcon
        {
            get { return m_boardIcon.GetAsset<GameObject>(); }
        }
    }

    public class BoardDataBase : ADataBase<BoardDataBase, BoardData>
    {
        public BoardData GetDataById(BoardType boardType)
        {
            // The enum's int value must equal an entry's id; with no match the lookup returns
            // null, so the two getters below throw when they read from it.
            return GetDataById((int)boardType);
        }

        public Board GetBoardByBoardType(BoardType boardType)
        {
            return GetDataById(boardType).board;
        }

        public GameObject GetBoardIconByBoardType(BoardType boardType)
        {
            return GetDataById(boardType).boardIcon;
        }
    }
}
