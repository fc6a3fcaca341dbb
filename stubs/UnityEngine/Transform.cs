// Stand-in for Unity's Transform and RectTransform: the hierarchy, with plain positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform m_Parent;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>Finds a child by name; a '/' path walks down several levels.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>Setting the parent an object already has changes nothing, not even the order.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            if (m_Parent != null) m_Parent.children.Remove(this);
            else PlayerLoop.roots.Remove(gameObject);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            else PlayerLoop.roots.Add(gameObject);
        }

        public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }
}
