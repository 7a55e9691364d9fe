// Stand-in for the Unity engine's physics: box colliders, rays, rigid bodies and trigger messages.
// Not the engine's solver: boxes stay aligned with the world axes, a body moves by its velocity,
// spin and gravity and stops when it lands on top of a solid box.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode
{
    Force,
    VelocityChange
}

public class Collider : Component
{
    public bool isTrigger;
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;

    private Vector3 Half => new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) / 2;
    internal Vector3 Min => transform.position + transform.rotation * center - Half;
    internal Vector3 Max => transform.position + transform.rotation * center + Half;

    internal bool Overlaps(BoxCollider other)
    {
        for (int i = 0; i < 3; i++)
        {
            if (Min[i] >= other.Max[i] || other.Min[i] >= Max[i])
            {
                return false;
            }
        }
        return true;
    }
}

public struct RaycastHit
{
    public Collider collider;
    public float distance;
}

public class Rigidbody : Component
{
    private bool kinematic;
    private Vector3 spin;
    public bool useGravity = true;
    public Vector3 velocity;

    /// <summary>A kinematic body keeps still.</summary>
    public bool isKinematic
    {
        get { return kinematic; }
        set
        {
            kinematic = value;
            velocity = value ? Vector3.zero : velocity;
            spin = value ? Vector3.zero : spin;
        }
    }

    /// <summary>A Force acts over one fixed step on a mass of 1.</summary>
    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += mode == ForceMode.Force ? force * Time.deltaTime : force;

    public void AddTorque(Vector3 torque) => spin += torque * Time.deltaTime;

    internal void Step(float dt)
    {
        if (kinematic)
        {
            return;
        }
        velocity += useGravity ? Physics.gravity * dt : Vector3.zero;
        if (spin.sqrMagnitude > 0)
        {
            transform.rotation = Quaternion.AngleAxis(spin.magnitude * dt * Mathf.Rad2Deg, spin) * transform.rotation;
        }
        var from = transform.position;
        var to = from + velocity * dt;
        // The body's bottom is its own solid box's bottom, or its position.
        var own = GetComponent<BoxCollider>();
        var feet = own == null || own.isTrigger ? 0 : from.y - own.Min.y;
        foreach (var box in Physics.Boxes().Where(b => !b.isTrigger && b.gameObject != gameObject))
        {
            var top = box.Max.y;
            if (velocity.y <= 0 && from.y - feet >= top - 0.001f && to.y - feet <= top
                && to.x > box.Min.x && to.x < box.Max.x && to.z > box.Min.z && to.z < box.Max.z)
            {
                to.y = top + feet;
                velocity = spin = Vector3.zero;
            }
        }
        transform.position = to;
    }
}

public static class Physics
{
    public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
    internal static readonly HashSet<Tuple<BoxCollider, BoxCollider>> touching = new HashSet<Tuple<BoxCollider, BoxCollider>>();

    internal static IEnumerable<BoxCollider> Boxes() => GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<BoxCollider>()).ToList();

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
    {
        RaycastHit hit;
        return Raycast(origin, direction, out hit, maxDistance);
    }

    /// <summary>The nearest solid box on the ray, skipping a box that the ray starts inside.</summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = new RaycastHit();
        var d = direction.normalized;
        // Triggers are skipped here; Unity's Raycast hits triggers too unless
        // Physics.queriesHitTriggers is turned off.
        foreach (var box in Boxes().Where(b => !b.isTrigger))
        {
            float near = 0, far = maxDistance;
            var inside = true;
            for (int i = 0; i < 3; i++)
            {
                float o = origin[i], min = box.Min[i], max = box.Max[i];
                inside &= o > min && o < max;
                if (d[i] == 0)
                {
                    far = o < min || o > max ? -1 : far;
                    continue;
                }
                float t1 = (min - o) / d[i], t2 = (max - o) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (!inside && near <= far && (hitInfo.collider == null || near < hitInfo.distance))
            {
                hitInfo = new RaycastHit { collider = box, distance = near };
            }
        }
        return hitInfo.collider != null;
    }

    /// <summary>Moves the bodies, then sends OnTriggerEnter to a trigger box's object when it first overlaps another box.</summary>
    internal static void Step()
    {
        foreach (var body in GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Rigidbody>()).ToList())
        {
            body.Step(Time.deltaTime);
        }
        var boxes = Boxes().ToList();
        var now = new HashSet<Tuple<BoxCollider, BoxCollider>>();
        foreach (var trigger in boxes.Where(b => b.isTrigger))
        {
            foreach (var other in boxes.Where(b => b.gameObject != trigger.gameObject && trigger.Overlaps(b)))
            {
                var pair = Tuple.Create(trigger, other);
                now.Add(pair);
                if (!touching.Contains(pair) && trigger.gameObject.activeInHierarchy && other.gameObject.activeInHierarchy)
                {
                    // Only the trigger's own object is told, and no Rigidbody is needed; Unity
                    // sends OnTriggerEnter to both objects, and only when one of them has a
                    // Rigidbody.
                    foreach (var behaviour in trigger.gameObject.GetComponents<MonoBehaviour>())
                    {
                        EngineHost.Send(behaviour, "OnTriggerEnter", other);
                    }
                }
            }
        }
        touching.Clear();
        touching.UnionWith(now);
    }
}
