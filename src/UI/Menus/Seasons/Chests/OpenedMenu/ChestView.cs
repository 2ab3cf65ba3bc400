/*
 * Shows a chest icon and plays its opening. ShowOpenAnimation fires the animator's "Open" trigger
 * and sound, then completes after openDelay, so callers can await the animation.
 */
namespace ElteVan.Mimicry.UI.Menus.Seasons.Chests.OpenedMenu
{
    using System.Threading.Tasks;
    using UnityEngine;
    using UnityEngine.UI;

    public class ChestView : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Animator animator;
        /// <summary>
        /// This value is in milliseconds, as Task.Delay takes it.
        /// </summary>
        [SerializeField] private int openDelay;
        [SerializeField] private AudioSource audioOpen;

        public void Show(Sprite chestIcon)
        {
            this.gameObject.SetActive(true);
            this.icon.sprite = chestIcon;
        }

        public async Task ShowOpenAnimation()
        {
            this.animator.SetTrigger("Open");
            this.audioOpen.Play();

            await Task.Delay(this.openDelay);
        }

        public void Hide() => this.gameObject.SetActive(false);
    }
}
