/*
 * Shows one team slot in the lobby menu, for either a human player or a bot. AddPlayer or AddBot
 * only records whose slot this is. The panel fills in when the event bus reports a spawned
 * character with that id: OnCharacterAdded parents the character model under the spawn point and
 * sets the name, level, flag, premium badge, status and buttons. Update then keeps a human
 * player's details and voice icon current every frame. Init must run first, because it caches the
 * sound image and wires the button and event subscriptions that Clear later removes.
 */
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.Game.Spawn;
using ElteVan.Mimicry.Game.Spawn.Events;
using ElteVan.Mimicry.Photon;
using ElteVan.Mimicry.UI.Menus.Popups;
using ElteVan.Mimicry.User.Friends;
using ElteVan.Mimicry.User.Settings;
using ElteVan.Mimicry.Utility;
using ElteVan.Mimicry.Utility.Events;
using ElteVan.Mimicry.Utility.Events.Subscriptions;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Localization;
using ElteVan.Mimicry.UI.Menus.Components;
using ElteVan.Mimicry.User;
using Photon.Realtime;
using Logger = ElteVan.Mimicry.Utility.Logger;
using Random = UnityEngine.Random;
using Task = System.Threading.Tasks.Task;

namespace ElteVan.Mimicry.UI.Menus.Team
{
    public class PlayerCell : MonoBehaviour
    {
        private static readonly Logger logger = Logger.Create<PlayerCell>(LogLevel.Trace);

        [SerializeField] private GameObject playerSpawn;
        [SerializeField] private GameObject playerInfoPanel;
        [SerializeField] private GameObject noPlayerPanel;
        [SerializeField] private Button copyRoomInviteButton;
        [SerializeField] private TMP_Text playerNameText;
        [SerializeField] private TMP_Text playerLevelText;
        [SerializeField] private Image playerFlagImage;
        [SerializeField] private GameObject premiumImage;
        [SerializeField] private Button addFriendButton;
        [SerializeField] private Button giftButton;
        [SerializeField] private Image status;
        [SerializeField] private Sprite readySprite;
        [SerializeField] private Sprite afkSprite;
        [SerializeField] private Color readyColor;
        [SerializeField] private Color afkColor;

        [SerializeField] private Button soundButton;
        [SerializeField] private Sprite speechSprite;
        [SerializeField] private Sprite mutedSprite;
        [SerializeField] private Sprite unmutedSprite;
        [SerializeField] private Sprite micOffSprite;

        /// <summary>
        /// Holds the event-bus and button subscriptions made in Init; only Clear releases them, and
        /// RemovePlayer leaves them in place.
        /// </summary>
        private readonly Subscriptions subscriptions = new Subscriptions();
        private Image soundImage;
        /// <summary>
        /// Null for bots and for an empty slot; AddBot and RemovePlayer clear it.
        /// </summary>
        private Player currentPlayer;
        /// <summary>
        /// The id that incoming CharacterAdded events are matched against; for a bot it is the bot
        /// id passed to AddBot.
        /// </summary>
        private string currentPlayerId;
        private SpawnedCharacter currentCharacter;
        private bool isFriend;

        public event Action<Player> onCharacterAdded = (a) => { };

        private VoiceManager VoiceManager => GameManager.Instance.VoiceManager;
        private FlagsManager FlagsManager => GameManager.Instance.FlagsManager;
        private LocalizedStrings Strings => GameManager.Instance.LocalizedStrings;
        private DefaultAlert Alert => DefaultAlert.Instance;

        public SpawnedCharacter Character => currentCharacter;
        public Player Player => currentPlayer;
        public string PlayerId => currentPlayerId;

        /// <summary>
        /// Starts in the empty state, with only the no-player panel shown, until a matching
        /// character arrives. Calling it twice without Clear would subscribe every handler a second
        /// time.
        /// </summary>
        public void Init()
        {
            soundImage = soundButton.GetComponent<Image>();

            playerInfoPanel.SetActive(false);
            noPlayerPanel.SetActive(true);

            subscriptions
                .Add(EventBus.Subscribe<CharacterAdded>(args => OnCharacterAdded(args.character)))
                .Add(soundButton.onClick.Subscribe(() => VoiceManager.ToggleMuted(currentCharacter)))
                .Add(copyRoomInviteButton.onClick.Subscribe(TeamInviteAlert.Instance.Show))
                .Add(addFriendButton.onClick.Subscribe(RequestFriendship))
                .Add(giftButton.onClick.Subscribe(OnGiftButtonClicked));
        }

        private void Update()
        {
            // Bots and slots with no character or a destroyed model get no per-frame refresh; the
            // bot panel is set once in OnCharacterAdded.
            if (currentCharacter == null ||
                currentCharacter.GameObject == null ||
                currentCharacter.IsBot)
            {
                return;
            }

            playerNameText.text = currentPlayer.NickName;
            playerFlagImage.sprite = FlagsManager.GetOrDefault(currentPlayer.GetFlag());
            playerLevelText.text = currentPlayer.GetLevel().ToString();
            premiumImage.SetActive(currentPlayer.HasPremium());

            // The local player has no sound button (see OnCharacterAdded), so the voice icon and
            // status below are only kept for remote players.
            if (currentPlayer.IsLocal)
            {
                return;
            }

            // Checks run in order of precedence: a player muted on their own side shows the
            // mic-off icon, then a local mute shows the muted icon, and otherwise the icon shows
            // speech while the character's speaker is playing.
            if (currentPlayer.IsMuted())
            {
                soundImage.sprite = micOffSprite;
            }
            else if (VoiceManager.IsMuted(currentCharacter))
            {
                soundImage.sprite = mutedSprite;
            }
            else
            {
                soundImage.sprite = currentCharacter.Speaker.IsPlaying ? speechSprite : unmutedSprite;
            }

            // A Ready status is left as UpdateStatus set it. Any other status shows the AFK icon,
            // and only while IsAfk is true.
            if (currentPlayer.GetStatus() != PlayerStatus.Ready)
            {
                status.enabled = currentPlayer.IsAfk();
                status.sprite = afkSprite;
                status.color = afkColor;
            }
        }

        /// <summary>
        /// async void, so the handler runs from the event bus without being awaited, and any
        /// exception thrown after an await is not seen by the caller.
        /// </summary>
        private async void OnCharacterAdded(SpawnedCharacter character)
        {
            if (!IsCurrentPlayer(character.Info.Id))
            {
                return;
            }

            currentCharacter = character;

            // Waits 100 ms and then stops if the character's object has been destroyed in the
            // meantime; Unity's overloaded null check makes a destroyed object test false.
            await Task.Delay(100);

            if (!currentCharacter.GameObject)
            {
                return;
            }

            playerInfoPanel.SetActive(true);
            noPlayerPanel.SetActive(false);

            // Reparents the model and zeroes its local position and rotation so it sits exactly at
            // the slot's spawn point.
            currentCharacter.GameObject.transform.parent = playerSpawn.transform;
            currentCharacter.GameObject.transform.localPosition = Vector3.zero;
            currentCharacter.GameObject.transform.localRotation = Quaternion.identity;

            if (currentCharacter.Info.Type == SpawnType.Player)
            {
                playerNameText.text = currentPlayer.NickName;
                playerLevelText.text = currentPlayer.GetLevel().ToString();
                playerFlagImage.sprite = FlagsManager.GetOrDefault(currentPlayer.GetFlag());
                premiumImage.SetActive(currentPlayer.HasPremium());
                // The friend and gift buttons are exclusive: a remote player who is not a friend
                // gets the add-friend button, a remote friend gets the gift button, and the local
                // player gets neither.
                ActivateFriendButton(currentPlayer != null && !currentPlayer.IsLocal && !isFriend);
                ActivateGiftButton(currentPlayer != null && !currentPlayer.IsLocal && isFriend);

                soundButton.image.sprite = VoiceManager.IsMuted(currentCharacter) ? mutedSprite : unmutedSprite;
                soundButton.gameObject.SetActive(!currentPlayer.IsLocal);
                soundButton.enabled = true;

                UpdateStatus();
                // Subscribers are told only about human players; the bot branch below never raises
                // this event.
                onCharacterAdded(currentPlayer);
                return;
            }

            // Bot path: the details come from the spawn info because currentPlayer is null. The
            // sound button is shown with the mic-off icon but disabled.
            playerNameText.text = character.Info.NickName;
            playerLevelText.text = character.Info.Level.ToString();
            playerFlagImage.sprite = FlagsManager.GetOrDefault(character.Info.Flag);
            premiumImage.SetActive(false);
            ActivateFriendButton(true);
            ActivateGiftButton(false);

            soundButton.image.sprite = micOffSprite;
            soundButton.gameObject.SetActive(true);
            soundButton.enabled = false;

            status.enabled = false;
            // Random.Range with ints excludes the upper bound, so the bot's ready mark appears
            // after 1000 to 2999 ms. The cell may be destroyed during that wait, hence the check
            // on status.
            await Task.Delay(Random.Range(1000, 3000));

            if (status)
            {
                status.enabled = true;
                status.sprite = readySprite;
                status.color = readyColor;
            }
        }

        /// <summary>
        /// Hides the add-friend button before awaiting, so it cannot be pressed again while the
        /// request runs. It is shown again only if the request throws: a localized message is shown
        /// for LocalizedException, and a generic one otherwise.
        /// </summary>
        private async void RequestFriendship()
        {
            try
            {
                ActivateFriendButton(false);

                if (currentPlayer != null)
                {
                    await FriendsManager.Instance.RequestFriendship(currentPlayer);
                }
            }
            catch (LocalizedException e)
            {
                logger.Error(e);
                await Alert.Show(e.LocalizedMessage);
                ActivateFriendButton(true);
            }
            catch (Exception e)
            {
                logger.Error(e);
                await Alert.Show(Strings.unknownError);
                ActivateFriendButton(true);
            }
        }

        private async Task OnGiftButtonClicked()
        {
            // Reads the name and id before the await, so the alert targets the player who was in
            // the slot when the button was pressed.
            string friendDisplayName = currentPlayer.NickName;
            string friendId = currentPlayer.UserId;
            var coins = await UserService.Coins.GetValue();
            // A missing key leaves the out value at 0, so the alert still opens with zero for that
            // balance.
            coins.TryGetValue("GD", out int gd);
            coins.TryGetValue("SL", out int sl);
            await FriendGiftAlert.Instance.Show(friendId, friendDisplayName, gd, sl);
        }

        private void ActivateFriendButton(bool active)
        {
            addFriendButton.gameObject.SetActive(active);
        }

        private void ActivateGiftButton(bool active)
        {
            giftButton.gameObject.SetActive(active);
        }

        private bool IsCurrentPlayer(string playerId)
        {
            return currentPlayerId == playerId;
        }

        /// <summary>
        /// Only records the player; the panel is filled later by OnCharacterAdded. When the same id
        /// is already assigned it returns early, so isFriend is not updated; use SetFriend for
        /// that.
        /// </summary>
        public void AddPlayer(Player player, bool isFriend)
        {
            if (IsCurrentPlayer(player.UserId))
            {
                return;
            }

            currentPlayer = player;
            currentPlayerId = player.UserId;
            this.isFriend = isFriend;
        }

        public void AddBot(string botId)
        {
            if (IsCurrentPlayer(botId))
            {
                return;
            }

            currentPlayer = null;
            currentPlayerId = botId;
            isFriend = false;
        }

        /// <summary>
        /// Resets the slot to empty but keeps the subscriptions, so the cell can take the next
        /// player without calling Init again.
        /// </summary>
        public void RemovePlayer()
        {
            playerInfoPanel.SetActive(false);
            noPlayerPanel.SetActive(true);

            currentPlayer = null;
            currentCharacter = null;
            currentPlayerId = null;
        }

        public void Clear()
        {
            RemovePlayer();
            subscriptions.UnsubscribeAll();
        }

        /// <summary>
        /// Shows the ready mark only when the player's status is Ready and hides it otherwise.
        /// </summary>
        public void UpdateStatus()
        {
            status.enabled = currentPlayer.GetStatus() == PlayerStatus.Ready;
            status.sprite = readySprite;
            status.color = readyColor;
        }

        /// <summary>
        /// Updates the two buttons right away, using the same exclusive rule as OnCharacterAdded.
        /// </summary>
        public void SetFriend(bool value)
        {
            isFriend = value;
            ActivateFriendButton(!isFriend);
            ActivateGiftButton(isFriend);
        }
    }
}
