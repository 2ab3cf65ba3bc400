/*
 * Sets Unity's target frame rate from an inspector value when the component starts.
 */
using UnityEngine;

namespace DefaultNamespace
{
    public class TargetFPS : MonoBehaviour
    {
        private void Start()
        {
            Application.targetFrameRate = fps;
        }

        [SerializeField] private int fps = 60;
    }
}
