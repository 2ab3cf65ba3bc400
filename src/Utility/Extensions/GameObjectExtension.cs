/*
 * Unity helpers for listing and destroying direct children and activating objects in bulk. They
 * also set one world-space coordinate, pick a random point in a RectTransform and scroll a
 * ScrollRect so that a given child comes into view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ElteVan.Mimicry.Utility.Extensions
{
    public static class GameObjectExtension
    {
        /// <summary>
        /// Destroys every child of the object; the object itself stays.
        /// </summary>
        public static void DestroyChildren(this GameObject gameObject)
        {
            foreach (var child in gameObject.GetChildren())
            {
                // Object.Destroy is deferred to the end of the frame, so the children still exist
                // and still count as children for the rest of this frame.
                Object.Destroy(child);
            }
        }

        public static List<GameObject> GetChildren(this GameObject gameObject)
        {
            // Enumerating a Transform yields its direct children in sibling order; the returned
            // list is a snapshot.
            return gameObject.transform.Cast<Transform>().Select(child => child.gameObject).ToList();
        }

        public static void SetActive(this IEnumerable<GameObject> gameObjects, bool value)
        {
            foreach (var gameObject in gameObjects)
            {
                gameObject.SetActive(value);
            }
        }

        public static void SetX(this Transform transform, float x)
        {
            // Works on the world position, not localPosition, as SetY does too.
            var position = transform.position;
            transform.position = new Vector3(x, position.y, position.z);
        }

        public static void SetY(this Transform transform, float y)
        {
            var position = transform.position;
            transform.position = new Vector3(position.x, y, position.z);
        }

        /// <summary>
        /// A random point inside the area's rect, in world space (the canvas's scale applied).
        /// </summary>
        public static Vector3 GetRandomPosition(this RectTransform area, Canvas canvas)
        {
            var rect = area.rect;
            // The float Random.Range includes both ends, and the point is picked in the area's
            // local space. TransformPoint then applies the area's whole transform chain; a rect
            // from -50 to 50 gives local x in [-50, 50].
            var local = new Vector3(UnityEngine.Random.Range(rect.xMin, rect.xMax), UnityEngine.Random.Range(rect.yMin, rect.yMax), 0f);
            return area.TransformPoint(local);
        }

        /// <summary>
        /// Scrolls so that the target, a child of the container, comes into view.
        /// </summary>
        public static void ScrollTo(this ScrollRect scroll, GameObject container, GameObject target)
        {
            var children = container.GetChildren();
            // The target may also sit deeper inside one of the children.
            var index = children.FindIndex(child => child == target || target.transform.IsChildOf(child.transform));
            // With fewer than two children the fraction below would divide by zero.
            if (index < 0 || children.Count < 2)
            {
                return;
            }

            // Each child is treated as an even share of the content. For example, index 2 of 5
            // children gives 0.5; vertically 1 is the top, so index 0 gives 1.
            var fraction = (float)index / (children.Count - 1);
            var current = scroll.normalizedPosition;
            scroll.normalizedPosition = new Vector2(scroll.horizontal ? fraction : current.x, scroll.vertical ? 1f - fraction : current.y);
        }
    }
}
