// Stands in for EZ Object Pools (EZObjectPools): a fixed-size pool of copies of a template object.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        /// <summary>The object the pool copies.</summary>
        public GameObject Template;
        /// <summary>How many copies the pool makes.</summary>
        public int PoolSize;
        /// <summary>The copies (children of the pool, inactive while free).</summary>
        public List<GameObject> ObjectList = new List<GameObject>();

        bool made;

        void Start()
        {
            InstantiatePool();
        }

        void InstantiatePool()
        {
            if (made || Template == null) return;
            made = true;
            for (int i = 0; i < PoolSize; i++)
            {
                GameObject g = Instantiate(Template, transform);
                g.name = Template.name;
                g.SetActive(false);
                ObjectList.Add(g);
            }
        }

        /// <summary>
        /// Hands out the first free (inactive) copy, placed at position and rotation and
        /// activated; false with obj null when every copy is in use.
        /// </summary>
        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            InstantiatePool();
            foreach (GameObject g in ObjectList)
            {
                if (g == null || g.activeSelf) continue;
                g.transform.position = pos;
                g.transform.rotation = rot;
                g.SetActive(true);
                obj = g;
                return true;
            }
            obj = null;
            return false;
        }
    }
}
