/*
 * Animates shared materials every frame. The lock materials get a fixed MoveY step, the pickup and
 * task item highlights pulsate between fixed bounds, and each configured MaterialsMoving and
 * MaterialsPulsating group advances one step. OnDisable calls the same extension methods with zero
 * arguments and resets each group before the base singleton's OnDisable runs.
 */
using System;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Extensions;
using UnityEngine;

namespace ElteVan.Mimicry.Objects
{
  public class MaterialManager : SceneSingleton<MaterialManager>
  {
    public Material offLight;
    public Material greenLight;
    public Material yellowLight;
    public Material redLight;
    public Material offScreen;
    public Material onScreen;
    public Material disabledSafetyScreen;
    public Material enabledSafetyScreen;
    public Material openedLock;
    public Material closedLock;
    public Material[] pickupHighlights;
    public Material[] taskItemHighlights;
    public MaterialsMoving[] movings;
    public MaterialsPulsating[] pulsatings;

    /// <summary>
    /// Pulsate direction for each highlight array starts at 1 and is passed by ref, so Pulsate can
    /// update it from one frame to the next.
    /// </summary>
    private float pickupPulsateDirection = 1f;
    private float taskItemPulsateDirection = 1f;

    private void Update()
    {
      openedLock.MoveY(0f, 1f, -0.01f);
      closedLock.MoveY(0f, 1f, -0.01f);

      // The arguments follow the same order as MaterialsPulsating's min, max and delta: pickups
      // use 0.17 to 0.8 and task items 0 to 0.3, with a step of 0.01 per frame. Because the step
      // is per frame, the speed depends on the frame rate.
      pickupHighlights.Pulsate(0.17f, 0.8f, 0.01f, ref this.pickupPulsateDirection);
      taskItemHighlights.Pulsate(0f, 0.3f, 0.01f, ref this.taskItemPulsateDirection);

      foreach (MaterialsMoving moving in movings) {
        moving.NextFrame();
      }
      foreach (MaterialsPulsating materialsPulsating in pulsatings) {
        materialsPulsating.NextFrame();
      }
    }

    public override void OnDisable()
    {
      openedLock.MoveY(0f, 0f, 0f);
      closedLock.MoveY(0f, 0f, 0f);

      pickupHighlights.Pulsate(0f, 0f, 0f, ref pickupPulsateDirection);
      taskItemHighlights.Pulsate(0f, 0f, 0f, ref this.taskItemPulsateDirection);

      foreach (MaterialsMoving item in movings) {
        item.Reset();
      }
      foreach (MaterialsPulsating item in pulsatings) {
        item.Reset();
      }
      base.OnDisable();
    }
  }

  /// <summary>
  /// Serializable so that arrays of these groups can be filled in the Inspector. NextFrame passes
  /// deltaX and deltaY to MoveX and MoveY for each material, and Reset passes zeros.
  /// </summary>
  [Serializable]
  public class MaterialsMoving
  {
    public Material[] materials;
    public float deltaX;
    public float deltaY;

    public void NextFrame()
    {
      foreach (Material item in materials) {
        item.MoveX(0f, 1f, deltaX);
        item.MoveY(0f, 1f, deltaY);
      }
    }

    public void Reset()
    {
      foreach (Material item in materials) {
        item.MoveX(0f, 0f, 0f);
        item.MoveY(0f, 0f, 0f);
      }
    }
  }

  [Serializable]
  public class MaterialsPulsating
  {
    public Material[] materials;
    public float min;
    public float max;
    public float delta;

    /// <summary>
    /// Each group keeps its own direction, so groups pulsate independently of each other.
    /// </summary>
    private float direction = 1f;

    public void NextFrame()
    {
      materials.Pulsate(min, max, delta, ref direction);
    }

    public void Reset()
    {
      // Reset passes min as both bounds with a zero step.
      materials.Pulsate(min, min, 0, ref direction);
    }
  }
}
