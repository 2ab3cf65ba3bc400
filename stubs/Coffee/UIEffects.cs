// Stand-in for Coffee UIEffects (plain stand-in: effect components keep their values, nothing is drawn).
using UnityEngine;

namespace Coffee.UIEffects
{
    public class UIEffect : MonoBehaviour
    {
        // Inspector
        public float effectFactor = 1f;
    }

    public class UIShiny : MonoBehaviour
    {
    }
}
