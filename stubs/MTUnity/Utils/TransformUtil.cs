// Working replacement of the company framework's TransformUtil, written from its callers.
using System.Collections.Generic;
using UnityEngine;

namespace MTUnity.Utils
{
    public static class TransformUtil
    {
        /// <summary>
        /// Puts child under parent; a null parent moves it to the root. worldPositionStays as in
        /// Transform.SetParent.
        /// </summary>
        public static void AddChild(this Transform parent, Transform child, bool worldPositionStays)
        {
            if (child == null)
            {
                return;
            }
            child.SetParent(parent, worldPositionStays);
        }

        /// <summary>Destroys every child of parent except keep.</summary>
        public static void RemovePartChildren(this Transform parent, Transform keep)
        {
            if (parent == null)
            {
                return;
            }
            List<GameObject> doomed = new List<GameObject>();
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child != keep)
                {
                    doomed.Add(child.gameObject);
                }
            }
            foreach (GameObject go in doomed)
            {
                Object.Destroy(go);
            }
        }
    }
}
