/*
 * Pairs a background sprite with the scene objects shown alongside it.
 */
using System;
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Components {
  [Serializable]
  public class AuthBackgroundImage {
    public Sprite image;
    public GameObject[] objects;
  }
}
