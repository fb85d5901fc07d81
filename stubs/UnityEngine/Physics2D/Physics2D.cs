// Stand-in for UnityEngine.Physics2D: steps bodies, sends OnTriggerEnter2D/Stay2D/Exit2D between circle colliders, answers OverlapBox and Raycast.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static readonly bool[] ignoredLayers = new bool[32 * 32];
        static List<Contact> contacts = new List<Contact>();

        class Contact
        {
            public Collider2D a, b;
            public int genA, genB;
            public bool isNew;
            public long Key { get { return PairKey(a, b); } }
        }

        static Physics2D() { PlayerLoop.OnReset += Reset; }

        /// <summary>Clears the registries and contacts; the layer matrix is a project setting and stays.</summary>
        static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
            contacts.Clear();
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignoredLayers[layer1 * 32 + layer2] = ignore;
            ignoredLayers[layer2 * 32 + layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers[layer1 * 32 + layer2]; }

        static long PairKey(Collider2D a, Collider2D b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) ^ (uint)y : (y << 32) ^ (uint)x;
        }

        static bool Counts(Collider2D c)
        {
            return c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
        }

        static bool IsStatic(Rigidbody2D body) { return body == null || body.bodyType == RigidbodyType2D.Static; }

        /// <summary>A collider as it stands this step: its body and world circle.</summary>
        struct Shaped
        {
            public Collider2D c;
            public Rigidbody2D body;
            public Vector2 centre;
            public float r;
        }

        /// <summary>Trigger pairs as in Unity: one side a trigger, not the same body (colliders without a body share the static one),
        /// not both static, layers not ignoring each other, circles overlapping.</summary>
        static bool Touching(Shaped a, Shaped b)
        {
            if (!a.c.isTrigger && !b.c.isTrigger) return false;
            if ((a.centre - b.centre).sqrMagnitude > (a.r + b.r) * (a.r + b.r)) return false;
            if (a.body == b.body || (IsStatic(a.body) && IsStatic(b.body))) return false;
            return !GetIgnoreLayerCollision(a.c.gameObject.layer, b.c.gameObject.layer);
        }

        public static bool Simulate(float step)
        {
            bodies.RemoveAll(b => b == null);
            foreach (Rigidbody2D body in bodies.ToArray()) body.Step(step);

            colliders.RemoveAll(c => c == null);
            var live = new List<Shaped>();
            foreach (Collider2D c in colliders)
                if (Counts(c))
                {
                    c.Shape(out Vector2 centre, out float r);
                    live.Add(new Shaped { c = c, body = c.attachedRigidbody, centre = centre, r = r });
                }
            var old = new Dictionary<long, Contact>();
            foreach (Contact c in contacts) old[c.Key] = c;
            var now = new List<Contact>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (!Touching(live[i], live[j])) continue;
                    Collider2D a = live[i].c, b = live[j].c;
                    long key = PairKey(a, b);
                    if (old.TryGetValue(key, out Contact c) && c.genA == c.a.generation && c.genB == c.b.generation)
                    {
                        c.isNew = false;
                        old.Remove(key);
                    }
                    else
                        c = new Contact { a = a, b = b, genA = a.generation, genB = b.generation, isNew = true };
                    now.Add(c);
                }
            contacts = now;

            foreach (Contact c in old.Values)
            {
                Send(c.a, "OnTriggerExit2D", c.b);
                Send(c.b, "OnTriggerExit2D", c.a);
            }
            foreach (Contact c in now.ToArray())
            {
                // An earlier callback this step may have switched a side off: Unity skips it, and a never-entered pair is dropped.
                if (!Counts(c.a) || !Counts(c.b))
                {
                    if (c.isNew) contacts.Remove(c);
                    continue;
                }
                string message = c.isNew ? "OnTriggerEnter2D" : "OnTriggerStay2D";
                Send(c.a, message, c.b);
                Send(c.b, message, c.a);
            }
            return true;
        }

        /// <summary>Sends to the collider's GameObject and to its attached body's GameObject when that is another object.</summary>
        static void Send(Collider2D self, string message, Collider2D other)
        {
            if (self == null || self.gameObject == null || !self.gameObject.activeInHierarchy) return;
            GameObject go = self.gameObject;
            Rigidbody2D body = self.attachedRigidbody;
            go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }

        static List<Collider2D> Query(int layerMask)
        {
            colliders.RemoveAll(c => c == null);
            return colliders.FindAll(c => Counts(c) && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        /// <summary>First collider (triggers included) overlapping the box turned by angle degrees. Default mask: all but Ignore Raycast.</summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = ~(1 << 2))
        {
            float rad = -angle * (float)Math.PI / 180f, cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            foreach (Collider2D c in Query(layerMask))
            {
                c.Shape(out Vector2 centre, out float r);
                Vector2 p = centre - point;
                float dx = Math.Max(Math.Abs(p.x * cos - p.y * sin) - size.x / 2f, 0f);
                float dy = Math.Max(Math.Abs(p.x * sin + p.y * cos) - size.y / 2f, 0f);
                if (dx * dx + dy * dy <= r * r) return c;
            }
            return null;
        }

        /// <summary>Nearest collider hit within distance (triggers included; a ray starting inside a collider hits it at distance 0).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            RaycastHit2D best = new RaycastHit2D();
            foreach (Collider2D c in Query(layerMask))
            {
                c.Shape(out Vector2 centre, out float r);
                Vector2 m = origin - centre;
                float b = Vector2.Dot(m, d), k = m.sqrMagnitude - r * r, t = 0f;
                if (k > 0f)
                {
                    float disc = b * b - k;
                    if (b > 0f || disc < 0f) continue;
                    t = -b - (float)Math.Sqrt(disc);
                }
                if (t <= distance && (best.collider == null || t < best.distance))
                    best = new RaycastHit2D { collider = c, distance = t };
            }
            return best;
        }
    }
}
