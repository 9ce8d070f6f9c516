using System;
using System.Collections.Generic;
using System.Linq;
using BR.Multiplayer;
using UnityEngine;

/// <summary>
/// The moves and contacts the engine's physics makes during a multiplayer race (the stand-in simulates none). After each
/// frame a racer's body moves by the velocity its motor gave it for the physics steps that ran; a racer's body (its
/// motor's collider) that overlaps a trigger of the map (a pickup box, the finish line) enters it, and one that runs into
/// an obstacle collides with it, front on. A shot the test watches (a pickup a racer fired) moves by its body's velocity
/// and enters the racers' bodies and the obstacles it overlaps. Each pair meets once.
/// </summary>
public static class RaceContacts
{
    static float s_fixedTime;
    static readonly HashSet<(Collider, Collider)> s_met = new HashSet<(Collider, Collider)>();
    static readonly List<Component> s_watched = new List<Component>();

    /// <summary>A new race: no pair has met yet and no shot is watched.</summary>
    public static void Reset()
    {
        s_met.Clear();
        s_watched.Clear();
        s_fixedTime = Time.fixedTime;
    }

    /// <summary>Moves this shot and sends its contacts from now on.</summary>
    public static void Watch(Component shot) => s_watched.Add(shot);

    /// <summary>Runs frames, the race's moves and contacts after each, until condition holds; false after maxSeconds.</summary>
    public static bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        bool framed = false;
        return Engine.RunUntil(() =>
        {
            if (framed) Step();
            framed = true;
            return condition();
        }, maxSeconds);
    }

    /// <summary>Runs that many seconds of the race, its moves and contacts.</summary>
    public static void RunFor(float seconds) => RunUntil(() => false, seconds);

    static void Step()
    {
        var rules = MultiplayerGameRules.current;
        if (rules == null || rules.playerInfoToCharacter == null) return;
        // The physics steps that ran in this frame (the motors set their velocities in each).
        float physicsTime = Time.fixedTime - s_fixedTime;
        s_fixedTime = Time.fixedTime;
        foreach (var racer in rules.playerInfoToCharacter.Values.Where(c => c != null))
            racer.transform.position += racer.GetComponent<Rigidbody>().velocity * physicsTime;
        var bodies = rules.playerInfoToCharacter.Values.Where(c => c != null && c.motor != null)
            .Select(c => c.motor.GetComponent<Collider>()).Where(b => b != null && b.gameObject.activeInHierarchy).ToList();
        var map = UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.gameObject.activeInHierarchy &&
            (c.GetComponent<PickupBox>() != null || c.GetComponent<RunFinishLine>() != null || c.GetComponent<ObstacleController>() != null)).ToList();
        foreach (var body in bodies)
            foreach (var other in map)
            {
                if (other == null || !Meet(body, other)) continue;
                if (other.isTrigger) other.SendMessage("OnTriggerEnter", body);
                else Collide(body, other);
            }

        s_watched.RemoveAll(shot => shot == null);
        foreach (var shot in s_watched.ToArray())
        {
            var rigidbody = shot.GetComponent<Rigidbody>();
            if (rigidbody != null && !rigidbody.isKinematic) shot.transform.position += rigidbody.velocity * physicsTime;
            var trigger = shot.GetComponent<Collider>();
            foreach (var other in bodies.Concat(map.Where(c => c != null && !c.isTrigger)))
                if (shot != null && other != null && Meet(trigger, other)) shot.SendMessage("OnTriggerEnter", other);
        }
    }

    static bool Meet(Collider a, Collider b) => a.bounds.Intersects(b.bounds) && s_met.Add((a, b));

    /// <summary>The collision a racer's body gets on running into an obstacle: one contact on the obstacle's near face, facing the racer.</summary>
    static void Collide(Collider body, Collider obstacle)
    {
        var character = body.GetComponentInParent<BusRushCharacter>();
        var normal = body.bounds.center - obstacle.bounds.center;
        normal.y = 0f;
        Vector3 min = obstacle.bounds.min, max = obstacle.bounds.max, centre = body.bounds.center;
        var near = new Vector3(Mathf.Clamp(centre.x, min.x, max.x), Mathf.Clamp(centre.y, min.y, max.y), Mathf.Clamp(centre.z, min.z, max.z));
        var contact = new ContactPoint(near, normal.normalized, body, obstacle);
        character.SendMessage("OnCollisionEnter", new Collision(obstacle, -normal.normalized * character.currentSpeed, contact));
    }
}
