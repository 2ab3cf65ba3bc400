/*
 * Each time the object is enabled, this picks one background variant. It hides the extra objects
 * of every variant, then shows the chosen sprite and that variant's objects. It stores the chosen
 * sprite's name in AuthBackgroundIndex, so an instance with preloading enabled can select the same
 * variant.
 */
using System.Linq;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Menus.Components {
  public class AuthBackgroundController : MonoBehaviour {
    [SerializeField]
    private bool usePreloadingImage;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private AuthBackgroundImage[] images;

    private void OnEnable() {
      foreach (var item in images) {
        item.objects.SetActive(false);
      }

      // First throws if no entry's sprite name equals the stored name.
      var image = usePreloadingImage
        ? images.First(x => x.image.name == AuthBackgroundIndex.imageName)
        : images.Random();

      backgroundImage.sprite = image.image;

      image.objects.SetActive(true);
      AuthBackgroundIndex.imageName = image.image.name;
    }
  }
}
