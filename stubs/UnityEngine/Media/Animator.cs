// Stand-in for UnityEngine.Animator: keeps bool parameters and speed; clips are played by the start, not here.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        [System.NonSerialized] Dictionary<string, bool> bools;

        public void SetBool(string name, bool value) { (bools ?? (bools = new Dictionary<string, bool>()))[name] = value; }
        public bool GetBool(string name) { return bools != null && bools.TryGetValue(name, out bool v) && v; }
    }
}
