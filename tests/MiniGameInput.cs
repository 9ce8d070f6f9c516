// Input helpers of the snake mini game's tests (J32): the input of each control (DPAD keys, swipes, taps on the turn
// buttons), and a player's steering of the head onto a cell around what is on the board.
using System.Collections.Generic;
using System.Linq;
using BusRush.MiniGame;
using UnityEngine;
using UnityEngine.UI;
using MiniCharacter = BusRush.MiniGame.CharacterController;
using SnakeDirection = BusRush.MiniGame.Direction;

/// <summary>
/// Plays the mini game as a player would: the input of each control and a steering of the head onto a cell by the
/// shortest way around the border, the obstacles and the snake's body. Reads only what is on the board.
/// </summary>
public static class SnakeDriver
{
    public static Game RunningGame => Object.FindObjectOfType<Game>();

    /// <summary>A scene object under the mini game's canvas by path, e.g. "UIPause/BtnHome" (inactive ones too).</summary>
    public static GameObject Ui(string path) => GameObject.Find("MiniGameCanvas").transform.Find(path).gameObject;

    public static void Click(string path) => Ui(path).GetComponent<Button>().onClick.Invoke();

    public static (int x, int y) Head => (RunningGame.snake.position.x, RunningGame.snake.position.y);

    public static (int x, int y) Cell(GameObject go) => (Mathf.RoundToInt(go.transform.position.x), Mathf.RoundToInt(go.transform.position.z));

    /// <summary>The character waiting on the board to be eaten (none while the next one is held back).</summary>
    public static GameObject Food() => Object.FindObjectsOfType<MiniCharacter>().Select(c => c.gameObject)
        .FirstOrDefault(go => !RunningGame.snake.GetNodes().Any(n => n.gameObject == go));

    public static CollectableRandom Collectable() => Object.FindObjectOfType<CollectableRandom>();

    /// <summary>The power-up (Game's consumable: ice, lightning or bomb) on the board, if any.</summary>
    public static GameObject Consumable() => new[] { "Ice", "Lightning", "Bomb" }.Select(n => GameObject.Find(n + "(Clone)")).FirstOrDefault(go => go != null);

    /// <summary>The obstacles on the board.</summary>
    public static GameObject[] Obstacles() => Object.FindObjectsOfType<Rigidbody>().Where(r => r.name == "Obstacle").Select(r => r.gameObject).ToArray();

    /// <summary>DPAD: the keyboard keys it reads (W up, S down, D right, A left).</summary>
    public static void Dpad(SnakeDirection direction)
    {
        var key = direction == SnakeDirection.Up ? KeyCode.W : direction == SnakeDirection.Down ? KeyCode.S : direction == SnakeDirection.Right ? KeyCode.D : KeyCode.A;
        Engine.PressKey(key);
        Engine.Frame();
        Engine.ReleaseKey(key);
    }

    /// <summary>The on-screen pad: a touch on its part for that direction, as the event system sends it (pointer down there).</summary>
    public static void Pad(SnakeDirection direction)
    {
        var part = Ui("UIIngame/HUDDPad/m_" + direction.ToString().ToLower() + "Go");
        var camera = GameObject.Find("GUI Camera").GetComponent<Camera>();
        var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = camera.WorldToScreenPoint(part.transform.position) };
        UnityEngine.EventSystems.ExecuteEvents.Execute(part, data, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
        Engine.Frame();
    }

    /// <summary>Swipe: a finger put down mid-screen, moved 200 px that way (screen up is the board's Up) and lifted.</summary>
    public static void Swipe(SnakeDirection direction)
    {
        var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
        var end = start + 200f * (direction == SnakeDirection.Up ? Vector2.up : direction == SnakeDirection.Down ? Vector2.down
            : direction == SnakeDirection.Right ? Vector2.right : Vector2.left);
        foreach (var (position, phase) in new[] { (start, TouchPhase.Began), (end, TouchPhase.Moved), (end, TouchPhase.Ended) })
        {
            Engine.SetMousePosition(position);
            Engine.SetTouches(new Touch { position = position, phase = phase });
            Engine.Frame();
        }
    }

    /// <summary>Tap: a touch on the turn button (TurnLeft / TurnRight), where the GUI camera shows it.</summary>
    public static void Tap(SnakeDirection turn)
    {
        var button = GameObject.Find(turn == SnakeDirection.TurnLeft ? "TurnLeftButton" : "TurnRightButton");
        var position = GameObject.Find("GUI Camera").GetComponent<Camera>().WorldToScreenPoint(button.transform.position);
        Engine.SetTouches(new Touch { position = position, phase = TouchPhase.Began });
        Engine.Frame();
    }

    /// <summary>
    /// Steers the head onto the target's cell with press, one turn per step, along the shortest way around the border,
    /// the obstacles and the body. True once the head is there (or the target went as the head got there); false once
    /// the run is no longer in play, or after maxSeconds.
    /// </summary>
    public static bool SteerTo(System.Func<GameObject> target, System.Action<SnakeDirection> press, float maxSeconds = 20f)
    {
        var game = RunningGame;
        (int x, int y)? cell = null;
        for (int frame = 0; frame < maxSeconds * 60; frame++)
        {
            if (GameStateManager.instance.state != BusRush.MiniGame.GameState.InGame) return false;
            var go = target();
            var head = Head;
            if (go == null) return cell == head;
            cell = Cell(go);
            if (head == cell) return true;
            if (game.nextDirection == game.currentDirection)
            {
                var wanted = Way(head, cell.Value, game.currentDirection);
                if (wanted != game.currentDirection) press(wanted);
            }
            Engine.Frame();
        }
        return false;
    }

    /// <summary>
    /// Plays on with the pad until condition holds: steers onto the power-up on the board (not a bomb), else the food,
    /// else the collectable. False once the run is no longer in play, or after maxSeconds.
    /// </summary>
    public static bool PlayOn(System.Func<bool> condition, float maxSeconds)
    {
        var taken = new HashSet<GameObject>();
        float end = Time.unscaledTime + maxSeconds;
        while (!condition())
        {
            if (GameStateManager.instance.state != BusRush.MiniGame.GameState.InGame || Time.unscaledTime > end) return false;
            var power = Consumable();
            var target = (power != null && power.name != "Bomb(Clone)" && !taken.Contains(power) ? power : null) ?? Food() ?? Collectable()?.gameObject;
            if (target == null) Engine.Frame();
            else if (SteerTo(() => condition() ? null : target, Pad) && target == power) taken.Add(power);
        }
        return true;
    }

    static readonly SnakeDirection[] Directions = { SnakeDirection.Up, SnakeDirection.Down, SnakeDirection.Left, SnakeDirection.Right };

    static (int x, int y) Step((int x, int y) c, SnakeDirection d) => d == SnakeDirection.Up ? (c.x, c.y + 1) : d == SnakeDirection.Down ? (c.x, c.y - 1)
        : d == SnakeDirection.Right ? (c.x + 1, c.y) : (c.x - 1, c.y);

    /// <summary>The first move of the shortest way from the head to the target (a search over the free cells); straight on if there is none.</summary>
    static SnakeDirection Way((int x, int y) head, (int x, int y) target, SnakeDirection current)
    {
        var blocked = new HashSet<(int, int)>(RunningGame.snake.GetNodes().Select(n => (n.position.x, n.position.y)));
        foreach (var obstacle in Obstacles()) blocked.Add(Cell(obstacle));
        var first = new Dictionary<(int x, int y), SnakeDirection> { [head] = SnakeDirection.None };
        var queue = new Queue<(int x, int y)>();
        queue.Enqueue(head);
        while (queue.Count > 0)
        {
            var c = queue.Dequeue();
            if (c == target) return first[c];
            foreach (var d in Directions)
            {
                var n = Step(c, d);
                if (n.x < 1 || n.x > 13 || n.y < 1 || n.y > 13 || blocked.Contains(n) && n != target || first.ContainsKey(n)) continue;
                first[n] = c == head ? d : first[c];
                queue.Enqueue(n);
            }
        }
        return current;
    }
}
