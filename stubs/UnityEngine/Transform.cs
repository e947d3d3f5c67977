// Stand-in for the Unity engine: Transform and RectTransform, in plain 2D form. A world position is the
// parent's position plus the parent's scale times the local position; rotation does not compose.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + Scale(parentTransform.lossyScale, localPosition); }
            set { localPosition = parentTransform == null ? value : Unscale(value - parentTransform.position, parentTransform.lossyScale); }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Scale(parentTransform.lossyScale, localScale); }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            // Only the position is kept; the local scale stays as it was, whereas Unity alters it
            // to keep the world scale.
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public Transform FindChild(string childName)
        {
            // Matches only a direct child's exact name; Unity's Find also follows paths with
            // slashes.
            return children.FirstOrDefault(c => c.name == childName);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        internal RectTransform BecomeRect()
        {
            var rect = new RectTransform { localPosition = localPosition, localScale = localScale, rotation = rotation };
            rect.gameObject = gameObject;
            rect.parentTransform = parentTransform;
            rect.children = children;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = rect;
            }
            foreach (Transform child in children)
            {
                child.parentTransform = rect;
            }
            gameObject.components[0] = rect;
            return rect;
        }

        private static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static Vector3 Unscale(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Here this is just the local position, ignoring the anchors and pivot Unity measures it
        /// from; setting it zeroes z.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = value; }
        }
    }
}
