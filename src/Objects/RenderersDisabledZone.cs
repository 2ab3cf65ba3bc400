/*
 * Hides the listed renderers while any RenderController-tagged collider is inside this trigger,
 * and shows them again when the last one leaves. Start waits one second and then applies the state
 * for the current count, so the renderers end up enabled unless a controller has already entered.
 */
using System.Collections;
using ElteVan.Mimicry.Utility;
using UnityEngine;
using Logger = ElteVan.Mimicry.Utility.Logger;

namespace ElteVan.Mimicry.Objects
{
  [RequireComponent(typeof(Collider))]
  public class RenderersDisabledZone : MonoBehaviour
  {
    [SerializeField] private Renderer[] renderers;

    private Logger logger;
    private int collisionCount;

    private void Awake()
    {
      logger = Logger.Create(this, LogLevel.Info);
    }

    private IEnumerator Start()
    {
      yield return new WaitForSeconds(1f);
      UpdateRenderers();
    }

    private void OnTriggerEnter(Collider other)
    {
      if (other.CompareTag("RenderController")) {
        collisionCount++;
        if (collisionCount == 1) {
          logger.Trace("OnTriggerEnter");
          UpdateRenderers();
        }
      }
    }

    private void OnTriggerExit(Collider other)
    {
      if (other.CompareTag("RenderController")) {
        collisionCount--;
        if (collisionCount == 0) {
          logger.Trace("OnTriggerExit");
          UpdateRenderers();
        }
      }
    }

    private void UpdateRenderers()
    {
      // Renderers are enabled only at a count of zero. For example, after two enters and one exit
      // the count is 1, so they stay hidden.
      bool renderersEnabled = collisionCount == 0;
      ToggleRenderers(renderersEnabled);
    }

    private void ToggleRenderers(bool value)
    {
      logger.Trace("ToggleRenderers", value);
      for (int i = 0; i < renderers.Length; i++) {
        Renderer renderer = renderers[i];
        if (renderer != null) {
          renderer.enabled = value;
        }
        else {
          // Null entries are logged and skipped so the rest still toggle.
          logger.Warn("Renderer with index", i, "is null for", name);
        }
      }
    }
  }
}
