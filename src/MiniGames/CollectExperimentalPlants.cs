/*
 * Runs a drag-and-drop game in which the player must place successCount valid plants onto a place
 * that shows the valid plant's icon. The spawner returns a dictionary that maps each spawned plant
 * to whether it is valid. A drop on the place either starts a grab coroutine for a valid plant or
 * pushes an invalid one away. Each accepted plant raises currentCount and lights one more counter
 * image. When the count reaches successCount, the model is told the game is complete, a pop-up
 * plays, and the game closes. Reset stops coroutines, clears the subscriptions, destroys the
 * plants and turns the counter off.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;

namespace ElteVan.Mimicry.MiniGames
{
    public class CollectExperimentalPlants : BaseMiniGame
    {
        [SerializeField] private MiniGamePopUp popUp;
        [SerializeField] private PlantsSpawner spawner;
        [SerializeField] private PlantsPlace plantsPlace;

        [SerializeField] private float pushForce;
        /// <summary>
        /// Compared for exact equality with the count taken after each accepted plant.
        /// </summary>
        [SerializeField] private int successCount;

        [SerializeField] private LocalizedString successLevelString;

        [Header("Sound")]
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip successClip;
        [SerializeField] private AudioClip folderClip;
        [SerializeField] private AudioClip setPlant;
        [SerializeField] private AudioClip drop;

        [Header("View")]
        [SerializeField] private Image[] counterImages;
        [SerializeField] private Sprite spriteON;
        [SerializeField] private Sprite spriteOFF;

        private int currentCount;

        private IMiniGameModel miniGame;

        /// <summary>
        /// Maps each spawned instance to true if it is a valid plant.
        /// </summary>
        private Dictionary<Plant, bool> plants = new Dictionary<Plant, bool>();
        private Subscriptions subscription = new Subscriptions();


        public override void Reset()
        {
            StopAllCoroutines();
            subscription.UnsubscribeAll();
            DestroyPlants();
            currentCount = 0;
            UpdateCounter();
        }

        public override void StopGame()
        {
            Reset();
        }

        public override void StartGame(IMiniGameModel model)
        {
            miniGame = model;

            StopAllCoroutines();
            popUp.Hide();
            currentCount = 0;
            UpdateCounter();

            Plant validInstance;
            // validInstance is only used for its sprite, which becomes the icon shown on the
            // place.
            plants = spawner.Spawn(out validInstance);
            plantsPlace.SetPlantIcon(validInstance.PlantSprite);
            foreach (var plant in plants.Keys)
            {
                plant.SetUpdating(true);
                subscription.Add(new DragSubscription(plant, null, x => TrySetPlant(plant), null, () => SelectPlant(plant)));
            }
        }

        private void SelectPlant(Plant plant)
        {
            plant.transform.SetAsLastSibling();
        }

        private void TrySetPlant(Plant plant)
        {
            audioSource.PlayOneShot(drop);
            if (plantsPlace.IsPlantCollide(plant))
            {
                // A plant missing from the dictionary counts as invalid and is pushed away like a
                // wrong one.
                if (plants.TryGetValue(plant, out bool valid) && valid)
                    StartCoroutine(SettingPlant(plantsPlace, plant));
                else
                {
                    // Direction runs from the place out to the plant, so the push sends the plant
                    // away from the target.
                    Vector3 pushDirecton = (plant.transform.position - plantsPlace.transform.position).normalized;
                    plant.Push(pushDirecton, pushForce);
                }
            }
        }

        /// <summary>
        /// Lights the first currentCount images and turns the rest off. For example, with 3 images
        /// and a count of 2, images 1 and 2 use spriteON and image 3 uses spriteOFF. A count above
        /// the image count is clamped and logged.
        /// </summary>
        private void UpdateCounter()
        {
            if (currentCount > counterImages.Length)
            {
                currentCount = counterImages.Length;
                Debug.LogError("Count cant be greater than max value");
            }

            for (int i = 1; i <= counterImages.Length; i++)
            {
                counterImages[i - 1].sprite = (i <= currentCount) ? spriteON : spriteOFF;
            }
        }

        private void DestroyPlants()
        {
            if (plants.Keys.Count > 0)
            {
                foreach (var value in plants.Keys)
                {
                    Destroy(value.gameObject);
                }
                // A fresh dictionary replaces the old one, so destroyed plants are not destroyed a
                // second time on the next Reset.
                plants = new Dictionary<Plant, bool>();
            }
        }

        private IEnumerator SettingPlant(PlantsPlace place, Plant plant)
        {
            // The count is captured before the yield, so the check after the grab uses this
            // plant's own number. Two valid plants dropped in quick succession get 1 and 2.
            var placedCount = ++currentCount;
            UpdateCounter();

            plant.SetUpdating(false);
            audioSource.PlayOneShot(setPlant);
            yield return place.GrabElement(plant);
            // The plant is only hidden; it stays in the dictionary so DestroyPlants still destroys
            // it later.
            plant.SetActive(false);

            if (placedCount == successCount)
            {
                miniGame.CompleteGame();
                audioSource.PlayOneShot(folderClip);
                audioSource.PlayOneShot(successClip);
                yield return Complete();
                miniGame.CloseGame();
            }
        }

        private IEnumerator Complete()
        {
            popUp.ClearProgress();
            popUp.SetLocalize(successLevelString);
            yield return popUp.FadeIn();
            yield return popUp.StartCompleteAnimation(true);
        }
    }
}
