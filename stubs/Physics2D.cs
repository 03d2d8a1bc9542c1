// Plain stand-in for Unity's 2D physics (UnityEngine): bodies that solid colliders stop, box
// colliders, trigger enters and raycasts, as far as the game's scripts call them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float drag;
        Vector2 force;
        Vector2? target;

        public Vector2 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector2 position) => target = position;
        public void AddForce(Vector2 f) => force += f;

        // A dynamic body moves one axis at a time and does not enter a solid collider it was not in.
        internal void Step(float dt)
        {
            Vector2 from = position, to;
            if (target is Vector2 t) to = t;
            else
            {
                // No gravity is applied: a dynamic body stays put unless given velocity or force,
                // unlike Unity, where a new Rigidbody2D falls under Physics2D.gravity at gravity
                // scale 1.
                if (!isKinematic) velocity = (velocity + force * dt) * (1 / (1 + drag * dt));
                to = from + velocity * dt;
            }
            target = null;
            force = Vector2.zero;
            var box = GetComponent<BoxCollider2D>();
            if (isKinematic || box == null || box.isTrigger) { position = to; return; }
            var x = new Vector2(to.x, from.y);
            if (Physics2D.Blocked(box, from, x)) { x.x = from.x; velocity.x = 0; }
            var y = new Vector2(x.x, to.y);
            if (Physics2D.Blocked(box, x, y)) { y.y = x.y; velocity.y = 0; }
            position = y;
        }
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(BoxCollider2D o, Vector2 at)
        {
            Vector2 d = at - (Vector2)o.transform.position;
            return MathF.Abs(d.x) < (size.x + o.size.x) / 2 && MathF.Abs(d.y) < (size.y + o.size.y) / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<BoxCollider2D> Boxes(int mask = ~0) =>
            Object.FindObjectsOfType<BoxCollider2D>().Where(c => (mask & 1 << c.gameObject.layer) != 0);

        internal static bool Blocked(BoxCollider2D box, Vector2 from, Vector2 to) =>
            Boxes().Any(o => o.gameObject != box.gameObject && !o.isTrigger && box.Overlaps(o, to) && !box.Overlaps(o, from));

        // One fixed step: bodies move, then OnTriggerEnter2D goes to both objects of each overlap
        // with a trigger that has just begun.
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(dt);
            BoxCollider2D[] boxes = Boxes().ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < boxes.Length; i++)
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    // Trigger enters go to any overlapping pair with a trigger, with or without a
                    // Rigidbody2D, unlike Unity, which sends them only when at least one of the
                    // two has a Rigidbody2D.
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject || !a.Overlaps(b, a.transform.position)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    Message(a, b);
                    Message(b, a);
                }
            touching = now;
        }

        static void Message(Collider2D to, Collider2D other)
        {
            if (to.gameObject.activeInHierarchy)
                foreach (MonoBehaviour m in to.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Send(m, "OnTriggerEnter2D", other);
        }

        /// <summary>The nearest collider on the mask's layers that the ray meets within distance.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            foreach (BoxCollider2D c in Boxes(layerMask))
            {
                Vector2 p = c.transform.position, h = c.size * 0.5f;
                float near = 0, far = distance;
                foreach ((float o, float d, float lo, float hi) in new[] { (origin.x, direction.x, p.x - h.x, p.x + h.x), (origin.y, direction.y, p.y - h.y, p.y + h.y) })
                {
                    if (MathF.Abs(d) < 1e-6f) { if (o < lo || o > hi) far = -1; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near <= far) { hit.collider = c; distance = near; }
            }
            return hit;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask) =>
            Boxes(layerMask).FirstOrDefault(c => MathF.Abs(point.x - c.transform.position.x) <= c.size.x / 2 && MathF.Abs(point.y - c.transform.position.y) <= c.size.y / 2);
    }
}
