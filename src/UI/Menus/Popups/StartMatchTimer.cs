/*
 * Shows or hides a countdown label and sets the number it displays; Show and Hide both call
 * SetActive on the whole object.
 */
using UnityEngine;

namespace ElteVan.Mimicry.UI.Menus.Popups
{
  public class StartMatchTimer : MonoBehaviour
  {
    [SerializeField] private TMPro.TMP_Text timer;

    public void Show()
    {
      SetActive(true);
    }

    public void SetTime(int time)
    {
      timer.text = time.ToString();
    }

    public void Hide()
    {
      SetActive(false);
    }

    public void SetActive(bool value)
    {
      gameObject.SetActive(value);
    }
  }
}
