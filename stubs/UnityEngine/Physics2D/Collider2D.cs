// Stand-in for UnityEngine's Collider2D and RaycastHit2D: every collider is a plain circle (non-Unity field `radius`).
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        /// <summary>Not in Unity's Collider2D: the circle radius in local units (Unity's CircleCollider2D default).</summary>
        public float radius = 0.5f;
        /// <summary>Counts disables, so a disable and re-enable before the next step still ends the old contacts.</summary>
        [NonSerialized] internal int generation;

        public Collider2D() { Physics2D.colliders.Add(this); }

        public new bool enabled
        {
            get { return base.enabled; }
            set
            {
                if (base.enabled && !value) generation++;
                base.enabled = value;
            }
        }

        public Rigidbody2D attachedRigidbody { get { return gameObject != null ? GetComponentInParent<Rigidbody2D>() : null; } }

        /// <summary>World centre (the transform's position) and radius scaled by the largest scale axis.</summary>
        internal void Shape(out Vector2 centre, out float r)
        {
            Transform t = transform;
            centre = t.position;
            Vector3 s = t.lossyScale;
            r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public float distance { get; set; }
    }
}
