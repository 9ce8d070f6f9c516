/*
 * Turns UI button strings and the W, S, D, A keys into Direction values and forwards them to the
 * Game's TrySwipe. Four static per-direction flags are shared by every instance and gate which
 * directions get through. The inputEnabled setter switches all four at once. The Game is found on
 * first use and cached. Separate methods show only the idle button graphic or hide all five
 * graphics.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
    public class DPADController : MonoBehaviour
    {
        [SerializeField] private GameObject m_inactiveGo;
        [SerializeField] private GameObject m_rightGo;
        [SerializeField] private GameObject m_leftGo;
        [SerializeField] private GameObject m_upGo;
        [SerializeField] private GameObject m_downGo;

        public static bool rightEnabled = true;
        public static bool leftEnabled = true;
        public static bool upEnabled = true;
        public static bool downEnabled = true;
        /// <summary>
        /// Write-only: assigning false blocks all four directions in one step, and there is no
        /// getter to read the combined state.
        /// </summary>
        public static bool inputEnabled
        {
            set
            {
                rightEnabled = value;
                leftEnabled = value;
                upEnabled = value;
                downEnabled = value;
            }
        }

        public static event System.Action<Direction> ButtonDown;

        private Game m_game;
        /// <summary>
        /// FindObjectOfType runs only while the cached Game is null, so the scene is searched at
        /// most once while a Game exists.
        /// </summary>
        private Game game => m_game == null ? m_game = FindObjectOfType<Game>() : m_game;

        /// <summary>
        /// String overload for UI event bindings. Matching is exact and case-sensitive, so a string
        /// such as "left" or "" does nothing.
        /// </summary>
        public void ActionMove(string direction)
        {
            switch (direction)
            {
                case "Left":
                    ActionMove(Direction.Left);
                    break;
                case "Down":
                    ActionMove(Direction.Down);
                    break;
                case "Up":
                    ActionMove(Direction.Up);
                    break;
                case "Right":
                    ActionMove(Direction.Right);
                    break;
            }
        }

        public void ActionMove(Direction direction)
        {
            // test becomes true only when the incoming direction's own flag is set. For example,
            // with upEnabled false, Up never reaches TrySwipe even if every other flag is true.
            bool test = false;
            if (rightEnabled && direction == Direction.Right)
                test = true;
            if (leftEnabled && direction == Direction.Left)
                test = true;
            if (upEnabled && direction == Direction.Up)
                test = true;
            if (downEnabled && direction == Direction.Down)
                test = true;

            if (test)
                game.TrySwipe(direction);
        }

        public void ButtonPressed(Direction direction)
        {

        }

        public void ResetButtonGraphic()
        {
            // Resets to the idle look, with only the inactive graphic visible. HideButtonGraphics
            // below turns that one off as well.
            m_inactiveGo.SetActive(true);
            m_leftGo.SetActive(false);
            m_rightGo.SetActive(false);
            m_upGo.SetActive(false);
            m_downGo.SetActive(false);
        }

        public void HideButtonGraphics()
        {
            m_inactiveGo.SetActive(false);
            m_leftGo.SetActive(false);
            m_rightGo.SetActive(false);
            m_upGo.SetActive(false);
            m_downGo.SetActive(false);
        }

        private void Update()
        {
            // The else-if chain handles at most one key per frame, checked in the order W, S, D,
            // A.
            if (Input.GetKeyDown(KeyCode.W))
            {
                ActionMove(Direction.Up);
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                ActionMove(Direction.Down);
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                ActionMove(Direction.Right);
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                ActionMove(Direction.Left);
            }
        }
    }

}
