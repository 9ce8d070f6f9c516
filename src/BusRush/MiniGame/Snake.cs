/*
 * A grid snake is kept as a list of nodes with the head at index 0, each holding integer cell
 * coordinates, an optional GameObject with its cached CharacterController, and an initialized
 * flag. Move advances the head one cell and gives every other node its predecessor's old cell, so
 * positions travel down the list while GameObjects stay attached to their nodes. The removal
 * methods differ in what stays put: some drop nodes together with their cells, others keep the
 * cells and slide GameObjects and flags toward the head. horizontalPosition and verticalPosition
 * map a cell onto the XZ or XY plane.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BusRush.MiniGame {
    [System.Serializable]
    public class PositionVector {
        public int x, y;
        public PositionVector(int x, int y) {
            this.x = x;
            this.y = y;
        }

        public PositionVector() {
            this.x = 0;
            this.y = 0;
        }
    }

    public class Snake {
        public class SnakeNode {
            public SnakeNode() : this(new PositionVector(0, 0), null) { }
            public SnakeNode(int x, int y) : this(new PositionVector(x, y)) { }
            public SnakeNode(int x, int y, GameObject theGameObject) : this(new PositionVector(x, y), theGameObject) { }
            public SnakeNode(PositionVector position) : this(new PositionVector(position.x, position.y), null) { }
            public SnakeNode(PositionVector position, GameObject theGameObject) {
                // Copies the coordinates so the caller's vector stays independent of this node.
                _position = new PositionVector(position.x, position.y);
                gameObject = theGameObject;
                _initialized = false;
            }

            public bool initialized {
                get { return _initialized; }
                set { _initialized = value; }
            }

            public CharacterController characterController {
                get { return _characterController; }
            }

            public GameObject gameObject {
                get { return _gameObject; }
                set { 
                        _gameObject = value;
                        // Caches the controller whenever the object changes; assigning null clears
                        // both.
                        _characterController = _gameObject != null ? _gameObject.GetComponent<CharacterController>() : null;
                    }
            }

            public PositionVector position {
                get { return _position; }
                set { _position = value; }
            }

            public Vector3 horizontalPosition {
                // Maps grid y onto world z, so cell (3, 5) becomes (3, 0, 5).
                get { return new Vector3(_position.x, 0, _position.y);  }
            }

            public Vector3 verticalPosition {
                get { return new Vector3(_position.x, _position.y, 0); }
            }

            private PositionVector _position;
            private GameObject _gameObject;
            private CharacterController _characterController;
            private bool _initialized;
        }

        public Snake(int x, int y, GameObject headGameObject) : this(new PositionVector(x, y), headGameObject) { }
        public Snake(int x, int y) : this(new PositionVector(x, y), null) { }
        public Snake(PositionVector position, GameObject headGameObject) {
            _theSnake = new List<SnakeNode>();
            SnakeNode head = new SnakeNode(position, headGameObject);
            // Only the head starts initialized; nodes added by Grow start uninitialized, which
            // UninitializedNodeCount counts.
            head.initialized = true;
            _theSnake.Add(head);
        }

        public int NodeCount {
            get { return _theSnake.Count; }
        }

        public int UninitializedNodeCount {
            get {
                int cnt = 0;
                foreach (SnakeNode node in _theSnake) {
                    if (!node.initialized) {
                        cnt++;
                    }
                }
                return cnt;
            }
        }

        /// <summary>
        /// Returns the live list, so changes the caller makes to it alter the snake.
        /// </summary>
        public List<SnakeNode> GetNodes() {
            return _theSnake;
        }

        /// <summary>
        /// Clamps instead of throwing: an index of 0 or below gives the head, an index past the end
        /// gives the tail, and an empty snake gives null.
        /// </summary>
        public SnakeNode GetNode(int index) {
            if (index > 0) {
                if (index < _theSnake.Count) {
                    return _theSnake[index];
                }
                else if (_theSnake.Count > 0) {
                    return _theSnake[_theSnake.Count - 1];
                }
                else {
                    return null;
                }
            }
            else {
                if (_theSnake.Count > 0) {
                    return _theSnake[0];
                }
                else {
                    return null;
                }
            }
        }

        public PositionVector position {
            get {
                if (_theSnake.Count > 0) {
                    // Returns the head's own vector, not a copy, so writing to it moves the head.
                    return _theSnake[0].position;
                }
                else {
                    return new PositionVector(0, 0);
                }
            }
        }

        ~Snake() {
            _theSnake.Clear();
        }

        /// <summary>
        /// Example: head (2,3) and body (2,2) moved Up become head (2,4) and body (2,3). Cells are
        /// copied tail-first so each node reads its predecessor's cell before that cell is
        /// overwritten. A direction not in the switch leaves the head in place while the body still
        /// shifts.
        /// </summary>
        public void Move(Direction direction) {
            if (_theSnake.Count > 0) {
                PositionVector newHeadPosition = new PositionVector(_theSnake[0].position.x, _theSnake[0].position.y);
                switch (direction) {
                    case Direction.Up:
                        newHeadPosition.y++;
                        break;
                    case Direction.Down:
                        newHeadPosition.y--;
                        break;
                    case Direction.Left:
                        newHeadPosition.x--;
                        break;
                    case Direction.Right:
                        newHeadPosition.x++;
                        break;
                }
                for (int i = _theSnake.Count - 1; i > 0; i--) {
                    _theSnake[i].position = new PositionVector(_theSnake[i - 1].position.x, _theSnake[i - 1].position.y);
                }
                _theSnake[0].position = newHeadPosition;
            }
        }

        public void Grow() {
            Grow(null);
        }

        public SnakeNode Grow(GameObject newNodeGameObject) {
            // The new tail sits at (0, 0) until a later Move copies a real cell into it or its
            // position is set.
            SnakeNode newSnakeNode = new SnakeNode(new PositionVector(0, 0), newNodeGameObject);
            _theSnake.Add(newSnakeNode);

            return newSnakeNode;
        }

        public SnakeNode Grow(GameObject newNodeGameObject, PositionVector pos) {
            SnakeNode newSnakeNode = new SnakeNode(pos, newNodeGameObject);
            _theSnake.Add(newSnakeNode);

            return newSnakeNode;
        }

        public void Shrink() {
            if (_theSnake.Count > 0) {
                _theSnake.RemoveAt(_theSnake.Count - 1);
            }
        }

        /// <summary>
        /// Keeps every cell except the tail's: from index on, each node takes the next node's
        /// GameObject and flag, then the last node is dropped. With A, B, C at cells p0, p1, p2,
        /// DeleteNode(1) leaves A at p0 and C's object at p1. An index at or past the last node
        /// only removes the tail.
        /// </summary>
        public void DeleteNode(int index) {
            if (_theSnake.Count > 0) {
                for (int i = index; i < _theSnake.Count - 1; i++) {
                    _theSnake[i].gameObject = _theSnake[i + 1].gameObject;
                    _theSnake[i].initialized = _theSnake[i + 1].initialized;
                }
                _theSnake.RemoveAt(_theSnake.Count - 1);
            }
        }

        /// <summary>
        /// Removes the head node together with its cell, so the next node becomes head at its own
        /// position.
        /// </summary>
        public void ShrinkHeadConservePos() {
            if (_theSnake.Count > 0) {
                _theSnake.RemoveAt(0);
            }
        }

        /// <summary>
        /// Works like DeleteNode(0): the head cell is kept and each following GameObject moves one
        /// node forward.
        /// </summary>
        public void ShrinkHead() {
            if (_theSnake.Count > 0) {
                for (int i = 0; i < _theSnake.Count - 1; i++) {
                    _theSnake[i].gameObject = _theSnake[i + 1].gameObject;
                    _theSnake[i].initialized = _theSnake[i + 1].initialized;
                }
                _theSnake.RemoveAt(_theSnake.Count - 1);
            }
        }

        private List<SnakeNode> _theSnake;
    }
}
