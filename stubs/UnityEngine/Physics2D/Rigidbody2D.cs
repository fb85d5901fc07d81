// Stand-in for UnityEngine's Rigidbody2D (with RigidbodyType2D, ForceMode2D, PhysicsMaterial2D): velocity stepped into the transform by Physics2D.Simulate.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public enum ForceMode2D { Force, Impulse }

    /// <summary>Material asset; kept by reference only (there is no collision response).</summary>
    public class PhysicsMaterial2D : Object
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public PhysicsMaterial2D sharedMaterial;
        [NonSerialized] Vector2 force;

        public Rigidbody2D() { Physics2D.bodies.Add(this); }

        /// <summary>Force is applied on the next step (v += F*dt, unit mass); Impulse changes velocity now. Only Dynamic bodies take forces.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force;
            else this.force += force;
        }

        /// <summary>One fixed step: Dynamic bodies take forces and drag (Box2D order; no gravity, the project is top-down);
        /// Dynamic and Kinematic bodies then move by their velocity; Static bodies never move.</summary>
        internal void Step(float dt)
        {
            Vector2 f = force;
            force = Vector2.zero;
            if (gameObject == null || !gameObject.activeInHierarchy || bodyType == RigidbodyType2D.Static) return;
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += f * dt;
                velocity *= 1f / (1f + drag * dt);
            }
            if (velocity.x == 0f && velocity.y == 0f) return;
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
        }
    }
}
