/*
 * Collects references to localized text entries in one Unity asset. The Header attributes group
 * them into errors, popup texts, in-game prompts and general UI words. Values are assigned in the
 * inspector, and code reads them through the instance that GameManager exposes;
 * LocalizedException.Strings does this for unknownError, technicalWorks and versionOutdated. Each
 * LocalizedString field stores a localization term from the I2 Localization library. Unity
 * serializes these fields by name, so renaming one drops the value already assigned in existing
 * assets.
 */
using I2.Loc;
using UnityEngine;

namespace ElteVan.Mimicry.Utility.Localization
{
    /// <summary>
    /// Adds a Mimicry &gt; Localized Strings entry to the editor's Create menu; new assets get the
    /// default name LocalizedStrings.
    /// </summary>
    [CreateAssetMenu(fileName = "LocalizedStrings", menuName = "Mimicry/Localized Strings")]
    public class LocalizedStrings : ScriptableObject
    {

        /// <summary>
        /// Header attributes only group fields in the inspector and have no runtime effect. Each
        /// field belongs to the nearest header above it until the next header starts.
        /// </summary>
        [Header("PlayFab errors")]public LocalizedString invalidParamsEmailRequired;
        public LocalizedString invalidParamsEmailInvalid;
        public LocalizedString invalidParamsPasswordRequired;
        public LocalizedString invalidParamsPasswordInvalidLength;
        public LocalizedString invalidParamsDisplayNameRequired;
        public LocalizedString invalidParamsDisplayNameInvalidLength;
        public LocalizedString emailAddressNotAvailable;
        public LocalizedString nameNotAvailable;
        public LocalizedString accountNotFound;
        public LocalizedString invalidEmailOrPassword;
        public LocalizedString linkedAccountAlreadyClaimed;
        public LocalizedString overLimitReport;
        public LocalizedString connectionError;
        public LocalizedString pushNotEnabledForAccount;
        /// <summary>
        /// EnumLocalizedException uses this as the prefix of the text for any enum error, followed
        /// by the error value in brackets.
        /// </summary>
        public LocalizedString unknownError;
        public LocalizedString accountNotFoundReferral;
        public LocalizedString invalidParamsReferralNotAvailable;
        public LocalizedString overLimitReferrals;
        public LocalizedString overLimitGifts;
        public LocalizedString invalidParamsReferralAlreadyUsed;
        public LocalizedString invalidParamsReferrerDeviceInvalid;
        public LocalizedString invalidParamsReferralDeviceInvalid;
        public LocalizedString invalidParamsReferralDeviceUsed;
        public LocalizedString invalidParamsReferralUnknownError;
        public LocalizedString invalidEmailAddress;
        public LocalizedString receiptAlreadyUsed;
       
        [Header("Photon errors")]public LocalizedString gameFull;
        public LocalizedString gameClosed;
        public LocalizedString gameDoesNotExist;
        public LocalizedString pluginReportedErrorCreate;
        public LocalizedString pluginReportedErrorJoin;
       
        /// <summary>
        /// Errors raised by the game's own checks, as opposed to the two service groups above.
        /// </summary>
        [Header("Game errors")]public LocalizedString nameNotAllowed;
        public LocalizedString userBlocked;
        public LocalizedString userBlockedTimeout;
        public LocalizedString userNotSelected;
        /// <summary>
        /// Read by VersionOutdatedException each time one is constructed.
        /// </summary>
        public LocalizedString versionOutdated;
        /// <summary>
        /// Read by TechnicalWorksException each time one is constructed.
        /// </summary>
        public LocalizedString technicalWorks;
        public LocalizedString purchaseError;
        public LocalizedString russianDeveloperPurchasingUnavailable;
        public LocalizedString ratingNotSelected;
        public LocalizedString versionsNotSame;
        public LocalizedString modesNotSame;
        public LocalizedString invalidParamsInsufficientPoints;
        public LocalizedString invalidParamsSkillLevelMaximum;
        public LocalizedString steamNotInitialized;
        public LocalizedString invalidParamsGiftInvalid;
        
        /// <summary>
        /// Many popups use a Title field and a Description field as a pair, for example the
        /// confirmation dialogs. Each half is a separate field, so both must be assigned in the
        /// asset.
        /// </summary>
        [Header("Game popups")]public LocalizedString userReported;
        public LocalizedString teamCodeCopied;
        public LocalizedString userIdCopied;
        public LocalizedString purchaseSucceed;
        public LocalizedString purchasePending;
        public LocalizedString accountLinked;
        public LocalizedString guestConfirmationTitle;
        public LocalizedString guestConfirmationDescription;
        public LocalizedString logoutConfirmationTitle;
        public LocalizedString logoutConfirmationDescription;
        public LocalizedString thanksForRateUs;
        public LocalizedString leaveCharacterEditorConfirmationTitle;
        public LocalizedString leaveCharacterEditorConfirmationDescription;
        public LocalizedString makeRoomPublicConfirmationTitle;
        public LocalizedString makeRoomPublicConfirmationDescription;
        public LocalizedString regionCannotBeChangedHere;
        public LocalizedString notEnoughPlayersHint;
        public LocalizedString teamInviteHint;
        public LocalizedString teamInviteConfirmationText;
        public LocalizedString teamInviteMessage;
        public LocalizedString teamInviteCopied;
        public LocalizedString offerConfirmationMessage;
        public LocalizedString banInfo;
        public LocalizedString friendInviteAccepted;
        public LocalizedString friendInviteDeclined;
        public LocalizedString friendInviteRequested;
        public LocalizedString friendRemoveConfirmationTitle;
        public LocalizedString friendRemoveConfirmationDescription;
        public LocalizedString regionNotPreferred;
        public LocalizedString playerKicked;
        public LocalizedString friendsHint;
        public LocalizedString referrerIdCopied;
        public LocalizedString referralInfo;
        public LocalizedString referrerRewardInfo;
        public LocalizedString referralInviteMessage;
        public LocalizedString referrerRewardReceived;
        public LocalizedString restoreEmailSent;
        public LocalizedString deleteAccountConfirmationTitle;
        public LocalizedString deleteAccountConfirmationDescription;
        public LocalizedString exitConfirmationTitle;
        public LocalizedString exitConfirmationDescription;
        public LocalizedString chestOpenedTitle;
        public LocalizedString chestOpenedDescription;
        public LocalizedString chestUnlockingTimeReduced;
        public LocalizedString friendGiftReceived;
        public LocalizedString friendGiftSent;
        public LocalizedString seasonStartedTitle;
        public LocalizedString seasonStartedDescription;
        public LocalizedString deathmatchModeTitle;
        public LocalizedString deathmatchModeDescription;
        public LocalizedString defaultModeTitle;
        public LocalizedString defaultModeDescription;
        public LocalizedString taskReplaceConfirmationTitle;
        public LocalizedString taskReplaceConfirmationDescription;
        public LocalizedString taskReplacePremiumConfirmationDescription;
        public LocalizedString multiplyRewardTitle;
        public LocalizedString multiplyRewardDescription;
        public LocalizedString newYearGiftTitle;
        public LocalizedString newYearGiftDescription;
        public LocalizedString googlePlayGamesRecoveryConfirmTitle;
        public LocalizedString googlePlayGamesRecoveryConfirmDesc;
        
        [Header("In Game")]public LocalizedString rateMatch;
        public LocalizedString thanksForReport;
        
        [Header("Other")]public LocalizedString createCharacter;
        public LocalizedString editCharacter;
        public LocalizedString create;
        public LocalizedString restore;
        public LocalizedString save;
        public LocalizedString savesChanged;
        /// <summary>
        /// The @ prefix lets the C# keyword continue serve as a field name. The field's actual
        /// name, and so its serialized name, is continue without the prefix.
        /// </summary>
        public LocalizedString @continue;
        public LocalizedString take;
        public LocalizedString cancel;
        public LocalizedString yes;
        public LocalizedString no;
        public LocalizedString microphoneInfo;
        public LocalizedString reportInfo;
        public LocalizedString adRewardTimer;
        /// <summary>
        /// Fields ending in Format hold whole text patterns rather than single words, unlike most
        /// entries in this group.
        /// </summary>
        public LocalizedString nickNameFormat;
        public LocalizedString currentSeason;
        public LocalizedString seasonFormat;
        public LocalizedString seasonInfoFormat;
        public LocalizedString seasonWinnerFormat;
    }
}
