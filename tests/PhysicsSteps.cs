using System.Collections.Generic;
using System.Linq;
using BR.Multiplayer;
using UnityEngine;

/// <summary>
/// The moves and contacts the engine's physics makes in a run or a race (the stand-in simulates none), played after each
/// physics step (Engine.PhysicsStep): each runner's body moves by the velocity its motor gave it (a fall stops on the
/// floor); a runner's colliders
/// (its body; the magnet's trigger it wears, the coins only) enter the world's triggers (colliders of no body) whose
/// bounds they meet and leave them once apart, and its body runs into the world's solid colliders it meets, front on (the floor is the motor's, by its rays). A
/// shot the test watches (a pickup a racer fired, a projectile) moves by its body's velocity and enters the runners' bodies
/// and the obstacles it meets. Each pair meets once while they overlap.
/// </summary>
public static class PhysicsSteps
{
    static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
    static readonly List<Component> s_watched = new List<Component>();

    /// <summary>A new start: nothing touches and no shot is watched.</summary>
    public static void Reset()
    {
        s_touching.Clear();
        s_watched.Clear();
    }

    /// <summary>Moves this shot and sends its contacts from now on.</summary>
    public static void Watch(Component shot) => s_watched.Add(shot);

    /// <summary>The runners of the run or race under way.</summary>
    static List<BusRushCharacter> Runners()
    {
        var rules = GameRules.current;
        var runners = new List<BusRushCharacter>();
        if (rules == null) return runners;
        if (rules is MultiplayerGameRules race && race.playerInfoToCharacter != null) runners.AddRange(race.playerInfoToCharacter.Values);
        else runners.Add(rules.character);
        return runners.Where(r => r != null && r.gameObject.activeInHierarchy).ToList();
    }

    static bool Live(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

    /// <summary>One physics step: the moves, then the contacts they make and end.</summary>
    public static void Step()
    {
        s_watched.RemoveAll(shot => shot == null);
        var runners = Runners();
        if (runners.Count == 0 && s_watched.Count == 0) return;
        float step = Time.fixedDeltaTime;
        int floor = LayerMask.NameToLayer("Floor");
        foreach (var runner in runners)
        {
            // A body that falls onto the floor stops on it.
            var move = runner.GetComponent<Rigidbody>().velocity * step;
            var feet = runner.transform.position + Vector3.up * 0.01f;
            if (move.y < 0f && Physics.Raycast(feet, Vector3.down, out var ground, 0.01f - move.y, 1 << floor, QueryTriggerInteraction.Ignore))
                move.y = ground.point.y - runner.transform.position.y;
            runner.transform.position += move;
        }
        foreach (var shot in s_watched)
        {
            var body = shot.GetComponent<Rigidbody>();
            if (body != null && !body.isKinematic) shot.transform.position += body.velocity * step;
        }

        // The world: the colliders of no body (a body, such as a shot, meets what it reaches only while watched).
        var world = Object.FindObjectsOfType<Collider>().Where(c => Live(c) && c.attachedRigidbody == null && c.gameObject.layer != floor).ToList();
        var met = new HashSet<(Collider, Collider)>();
        foreach (var runner in runners)
        {
            var body = runner.motor.collider;
            foreach (var own in runner.GetComponentsInChildren<Collider>().Where(Live))
                foreach (var other in world)
                {
                    // What the runner wears meets the coins alone (the magnet's layer), and only its body is solid.
                    if (own != body && (!own.isTrigger || !other.CompareTag("Coin"))) continue;
                    if (!Meet(own, other, met)) continue;
                    if (own.isTrigger || other.isTrigger) Trigger("OnTriggerEnter", own, other);
                    else Collide(runner, own, other);
                }
        }
        foreach (var shot in s_watched)
        {
            var trigger = shot.GetComponent<Collider>();
            foreach (var other in runners.Select(r => (Collider)r.motor.collider).Concat(world.Where(c => !c.isTrigger)))
                if (Live(trigger) && Live(other) && Meet(trigger, other, met)) shot.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
        }

        // Pairs that no longer overlap have left each other.
        foreach (var pair in s_touching.Where(p => !met.Contains(p)).ToList())
        {
            s_touching.Remove(pair);
            if (Live(pair.Item1) && Live(pair.Item2) && (pair.Item1.isTrigger || pair.Item2.isTrigger) && pair.Item1.GetComponentInParent<BusRushCharacter>() != null)
                Trigger("OnTriggerExit", pair.Item1, pair.Item2);
        }
    }

    /// <summary>Whether the two overlap now; true only the first step they do.</summary>
    static bool Meet(Collider a, Collider b, HashSet<(Collider, Collider)> met)
    {
        if (!a.bounds.Intersects(b.bounds)) return false;
        met.Add((a, b));
        return s_touching.Add((a, b));
    }

    /// <summary>A trigger message to both colliders' objects and the runner's body (its rigidbody), as the engine sends it.</summary>
    static void Trigger(string message, Collider own, Collider other)
    {
        other.SendMessage(message, own, SendMessageOptions.DontRequireReceiver);
        own.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        var body = own.attachedRigidbody;
        if (body != null && body.gameObject != own.gameObject) body.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The collision a runner's body gets on running into a solid collider: one contact on its near face, facing the runner.</summary>
    static void Collide(BusRushCharacter runner, Collider body, Collider obstacle)
    {
        var normal = body.bounds.center - obstacle.bounds.center;
        normal.y = 0f;
        Vector3 min = obstacle.bounds.min, max = obstacle.bounds.max, centre = body.bounds.center;
        var near = new Vector3(Mathf.Clamp(centre.x, min.x, max.x), Mathf.Clamp(centre.y, min.y, max.y), Mathf.Clamp(centre.z, min.z, max.z));
        var contact = new ContactPoint(near, normal.normalized, body, obstacle);
        runner.SendMessage("OnCollisionEnter", new Collision(obstacle, -normal.normalized * runner.currentSpeed, contact));
    }
}
