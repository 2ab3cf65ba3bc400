/*
 * Draws a floating tag above another character: name, level, flag, premium mark, mute icon, and a
 * speech or away icon. Each frame it is placed in screen space. Start fills the fields from the
 * spawn manager's record. Update shows the tag only when the camera is within maxDistance and
 * facing the character, raises it with distance and projects it to the screen. Show, Hide and the
 * fade coroutine share the visible and hiding flags, and Show cancels a running fade. Update skips
 * the local player's own character.
 */
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Events;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Extensions;
using Opsive.Shared.Game;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace ElteVan.Mimicry.UI.Game.Character
{
    public class PlayerInfo : MonoBehaviour
    {
        /// <summary>
        /// World height of the anchor up to minDistance. Past that, the anchor rises by deltaY per
        /// world unit of extra distance (see Update).
        /// </summary>
        [SerializeField] private float defaultYPosition = 1.85f;
        [SerializeField] private float deltaY = 0.07f;
        [SerializeField] private float minDistance = 2f;
        [SerializeField] private float maxDistance = 15f;
        [Space(10f)] [SerializeField] private Transform panel;
        [SerializeField] private GameObject mainInfo;
        [SerializeField] private TMPro.TMP_Text nameText;
        [SerializeField] private Image flagImage;
        [SerializeField] private Image premiumImage;
        [SerializeField] private Image lvlImage;
        [SerializeField] private Text lvlText;
        [SerializeField] private Image micImage;
        [SerializeField] private global::Photon.Voice.Unity.Speaker speaker;
        [SerializeField] private Image speechImage;
        [SerializeField] private Sprite speechIcon;
        [SerializeField] private Color speechIconColor;
        [SerializeField] private float speechDistance;
        [SerializeField] private Sprite afkIcon;
        [SerializeField] private Color afkIconColor;

        /// <summary>
        /// True while the tag may be drawn. Hide clears it at once, or HideDelayed clears it when
        /// the fade ends.
        /// </summary>
        private bool visible = true;
        /// <summary>
        /// True while HideDelayed runs, so repeated Hide calls cannot start a second fade.
        /// </summary>
        private bool hiding;
        private PhotonView photonView;
        private AudioSource speakerSource;
        private string currentName = string.Empty;
        private Transform m_Transform;
        private SpawnedCharacter spawnedCharacter;

        private Camera Camera => Camera.main;
        private FlagsManager FlagsManager => GameManager.Instance.FlagsManager;
        
        private void Awake()
        {
            m_Transform = transform;
            // This PhotonView's GameObject is the key Start uses to look up the spawned character.
            photonView = gameObject.GetCachedParentComponent<PhotonView>();

            // speakerSource stays null without a speaker. Update reads speakerSource.mute for
            // players who are not away, so their tags need a speaker.
            if (speaker)
            {
                speakerSource = speaker.GetComponent<AudioSource>();
            }
        }

        private void Start()
        {
            spawnedCharacter = SpawnManager.Instance.GetCharacter(photonView.gameObject);
            SetName(spawnedCharacter.Info.NickName);
            SetLevel(spawnedCharacter.Info.Level);
            SetFlag(spawnedCharacter.Info.Flag);
            SetPremium(spawnedCharacter.Info.HasPremium);
            // Stays hidden until Update finds the character in range and in view.
            mainInfo.SetActive(false);
            speechImage.enabled = false;
        }

        public void SetName(string name)
        {
            currentName = name;

            // Only the owner's own player character broadcasts its name, so PlayerName never shows
            // the name of a bot or another player.
            if (photonView.IsMine && spawnedCharacter.Info.Type == SpawnType.Player)
            {
                EventBus.Dispatch(new PlayerNameChanged(currentName));
            }
        }

        public void SetLevel(int level)
        {
            lvlText.text = level.ToString();
        }

        public void SetFlag(string flag)
        {
            flagImage.sprite = FlagsManager.GetOrDefault(flag);
        }

        public void SetPremium(bool hasPremium)
        {
            premiumImage.gameObject.SetActive(hasPremium);
        }

        /// <summary>
        /// Cancels any fade and restores full alpha. The next in-range Update reactivates mainInfo.
        /// </summary>
        public void Show()
        {
            StopAllCoroutines();
            hiding = false;
            visible = true;
            SetAlphaChannel(1);
        }

        /// <summary>
        /// A zero delay hides at once without fading: alpha stays as is, and the main info is
        /// deactivated.
        /// </summary>
        public void Hide(float delay = 0.0f)
        {
            // Already hidden, so nothing happens, not even a fade.
            if (!visible)
            {
                return;
            }
            
            if (delay == 0)
            {
                visible = false;
                mainInfo.SetActive(false);
                return;
            }

            // A fade that is already running keeps its timing, and the new delay is ignored.
            if (!hiding)
            {
                StartCoroutine(HideDelayed(delay));
            }
        }

        /// <summary>
        /// Waits delay minus the 1.5 s fade, then ramps alpha from 1 to 0 over 1.5 s. For example,
        /// Hide(4) holds full alpha for 2.5 s, then fades. With a delay under 1.5 s the wait is not
        /// positive, so the fade starts with no hold.
        /// </summary>
        private System.Collections.IEnumerator HideDelayed(float delay)
        {
            hiding = true;

            float counter = 0.0f;
            const float hideDuration = 1.5f;

            yield return new WaitForSeconds(delay - hideDuration);
            
            while (counter < hideDuration)
            {
                counter += Time.deltaTime;

                float newAlpha = 1 - counter / hideDuration;
                SetAlphaChannel(newAlpha);
                
                yield return null;
            }

            visible = false;
            hiding = false;
        }

        /// <summary>
        /// Applies one alpha to every tag element except speechImage, whose color Update sets
        /// directly.
        /// </summary>
        private void SetAlphaChannel(float alphaValue)
        {
            nameText.color = nameText.color.SetAlphaChannel(alphaValue);
            flagImage.color = flagImage.color.SetAlphaChannel(alphaValue);
            premiumImage.color = premiumImage.color.SetAlphaChannel(alphaValue);
            lvlImage.color = lvlImage.color.SetAlphaChannel(alphaValue);
            lvlText.color = lvlText.color.SetAlphaChannel(alphaValue);
            micImage.color = micImage.color.SetAlphaChannel(alphaValue);
        }

        private void Update()
        {
            // spawnedCharacter is null until Start has run.
            if (spawnedCharacter == null || spawnedCharacter.IsLocalPlayer)
            {
                return;
            }
            
            float distance = GetDistance();

            if (distance <= maxDistance && IsLookingAtTarget())
            {
                if (visible)
                {
                    // mainInfo is not deactivated here when visible turns false in range; a
                    // zero-delay Hide deactivates it, otherwise the fade to alpha 0 hides it.
                    mainInfo.SetActive(true);
                    nameText.text = currentName;
                }

                // The away, speech and mute icons apply only to player characters.
                if (spawnedCharacter.IsPlayer)
                {
                    if (photonView.Owner.IsAfk())
                    {
                        speechImage.sprite = afkIcon;
                        speechImage.color = afkIconColor;
                        // The away icon follows the tag's visibility. The speech icon instead
                        // needs an unmuted, playing speaker within speechDistance of the camera,
                        // with the local player not in monster form.
                        speechImage.enabled = visible;
                    }
                    else
                    {
                        speechImage.sprite = speechIcon;
                        speechImage.color = speechIconColor;
                        speechImage.enabled = !speakerSource.mute
                                              && speaker.IsPlaying
                                              && !PhotonNetwork.LocalPlayer.IsMonsterForm()
                                              && Vector3.Distance(speaker.gameObject.transform.position, Camera.transform.position) <= speechDistance;
                    }

                    micImage.enabled = photonView.Owner.IsMuted();
                }

                // Positioning is skipped when nothing on the tag is shown.
                if (visible || speechImage.enabled || micImage.enabled)
                {
                    float newYPos = defaultYPosition;
                    if (distance > minDistance)
                    {
                        // With the defaults at distance 10: 1.85 + (10 − 2) × 0.07 = 2.41.
                        newYPos = defaultYPosition + (distance - minDistance) * deltaY;
                    }
                    
                    m_Transform.SetY(newYPos);
                    // Projects the raised anchor to pixel coordinates for the panel.
                    panel.position = Camera.WorldToScreenPoint(m_Transform.position);
                }
            }
            else
            {
                // micImage keeps its last state here.
                mainInfo.SetActive(false);
                speechImage.enabled = false;
            }
        }

        private bool IsLookingAtTarget()
        {
            Transform cameraTransform = Camera.transform;
            Vector3 dirToTarget = (m_Transform.position - cameraTransform.position).normalized;
            
            // The dot product of two unit vectors is the cosine of the angle between them. Above
            // 0.6 means the character is within about 53° of the camera's forward axis.
            return Vector3.Dot(cameraTransform.forward, dirToTarget) > 0.6f;
        }
        
        private float GetDistance()
        {
            return Vector3.Distance(Camera.transform.position, m_Transform.position);
        }
    }
}
