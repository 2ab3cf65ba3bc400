/*
 * In classic mode, enabling shows startObject, waits until the local character lookup returns
 * null, then waits delay seconds and hides it. In other modes the component deactivates its own
 * object.
 */
using System.Collections;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Spawn;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Game.Monitors
{
    public class ClassicMonitor : MonoBehaviour
    {
        [SerializeField] private GameObject startObject;
        [SerializeField] private float delay;

        private void OnEnable()
        {
            if (!GameModeObjectsManager.IsClassic)
            {
                gameObject.SetActive(false);
                return;
            }

            StartCoroutine(Show());
        }

        private IEnumerator Show()
        {
            startObject.SetActive(true);
            yield return new WaitWhile(() => SpawnManager.Instance.GetLocalCharacter() != null);
            yield return new WaitForSeconds(delay);
            startObject.SetActive(false);
        }
    }
}
