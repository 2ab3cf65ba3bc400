/*
 * Swaps this object's Image sprite each frame to match whether the local character's Crouch
 * ability is active. The character and that ability are fetched lazily from the spawn manager.
 * They are fetched again whenever the cached character is gone, so the button keeps working after
 * respawns.
 */
using ElteVan.Mimicry.Character.Abilities;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Input.Buttons
{
    [RequireComponent(typeof(Image))]
    public class CrouchButton : MonoBehaviour
    {
        [SerializeField] private Sprite crouchSprite;
        [SerializeField] private Sprite standSprite;
        
        private SpawnedCharacter localCharacter;
        private Image image;
        private Crouch crouchAbility;

        private SpawnedCharacter LocalCharacter
        {
            get
            {
                // Unity's overloaded == makes a destroyed GameObject equal null, which triggers a
                // fresh lookup of both the character and its Crouch ability.
                if (localCharacter == null || localCharacter.GameObject == null)
                {
                    localCharacter = SceneSingleton<SpawnManager>.Instance.GetLocalCharacter();
                    
                    crouchAbility = localCharacter?.CharacterLocomotion.GetAbility<Crouch>();
                }

                return localCharacter;
            }
        }

        private void Awake()
        {
            image = GetComponent<Image>();
        }

        private void Update()
        {
            if (LocalCharacter == null)
            {
                return;
            }

            // Stand sprite while crouching, crouch sprite otherwise.
            image.sprite = crouchAbility.IsActive ? standSprite : crouchSprite;
        }
    }
}
