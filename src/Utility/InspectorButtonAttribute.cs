/*
 * A Unity PropertyAttribute that only stores a method name and a button label for whichever
 * property drawer reads it.
 */
using UnityEngine;

namespace ElteVan.Mimicry.Utility
{
    [System.Serializable]
    public class InspectorButtonAttribute : PropertyAttribute
    {
        public readonly string methodName;
        public readonly string buttonName;

        public InspectorButtonAttribute(string methodName, string buttonName)
        {
            this.methodName = methodName;
            this.buttonName = buttonName;
        }
    }
}
