// Stand-in for EZObjectPools' EZObjectPool: a component that pre-instantiates copies of a template and hands out inactive ones.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize;
        public bool AutoResize;
        [System.NonSerialized]
        public List<GameObject> ObjectList = new List<GameObject>();

        void Awake()
        {
            for (int i = 0; i < PoolSize; i++)
                AddCopy();
        }

        GameObject AddCopy()
        {
            GameObject copy = Instantiate(Template, transform);
            copy.SetActive(false);
            ObjectList.Add(copy);
            return copy;
        }

        // Hands out an inactive copy placed at pos/rot and activated; false when all are in use and AutoResize is off.
        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            obj = ObjectList.Find(o => o != null && !o.activeSelf);
            if (obj == null && AutoResize)
                obj = AddCopy();
            if (obj == null)
                return false;
            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            return true;
        }
    }
}
