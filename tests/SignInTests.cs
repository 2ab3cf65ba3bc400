/*
 * End-to-end sign-in scenarios drive the game in one of two ways. Some script a HostProcess, whose
 * Play runs UI commands and returns the output text. Others reset and start the shared in-process
 * Host from EngineTest, then call UserService and Router directly and poll with Until or
 * UntilShown. HostProcess tests read and edit files in the data folder between Play calls, mainly
 * the PlayFab store and player prefs. This simulates server-side changes such as bans or lost
 * accounts, or a fresh device, before the next start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElteVan.Mimicry.Game;
using ElteVan.Mimicry.UI.Menus;
using ElteVan.Mimicry.UI.Routing;
using ElteVan.Mimicry.User;
using ElteVan.Mimicry.User.PlayFab;
using Newtonsoft.Json.Linq;
using PlayFab;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class SignInTests : EngineTest
    {
        /// <summary>
        /// Shared opening script: wait until the guest button is a clickable button, click it, then
        /// wait for the character editor's save button, where a new guest lands. A4 and the
        /// forgotten-account test reuse it, and A4 takes only its first two steps.
        /// </summary>
        private static readonly string[] GuestToCreate =
        {
            "until authMenu/guestButton [button]", "click authMenu/guestButton", "until characterEditorMenu/saveButton [button]"
        };

        [Fact]
        public void A1_GuestSignsInToCreateThenTheNextStartSignsInWithTheRememberedToken()
        {
            using var host = new HostProcess();

            // The first run also names and saves a character; waiting for contentPanel/nextButton
            // keeps the script running until the screen after saving appears.
            var first = host.Play(GuestToCreate.Concat(new[]
            {
                "type characterEditorMenu/nameInput Bob", "click characterEditorMenu/saveButton", "until contentPanel/nextButton"
            }).ToArray());
            // A second Play on the same host keeps its data folder, so this start has to sign in
            // from what the first run remembered and reach the character screen with the saved
            // name.
            var next = host.Play("until characterMenu/playerNameText \"Bob\"");

            Assert.Contains("Router: /create", first);
            Assert.Contains("PreloadCacheData title, player", first);
            Assert.Contains("\"DeviceReports\":[{", host.ReadData("playfab-store.json"));
            Assert.Contains("UserService: LoginToken Guest", next);
            Assert.Contains("Router: /character", next);
            // Exactly one record in the store shows the second start reused the guest account
            // instead of creating another.
            Assert.Single(JArray.Parse(host.ReadData("playfab-store.json")));
        }

        [Fact]
        public void A2_EmailAccountRegistersAndOnAnotherDeviceRecoversAndSignsIn()
        {
            using var host = new HostProcess();
            // Builds the three form steps: the shared email, the given password, then a click on
            // the given button.
            string[] Form(string password, string button) =>
                new[] { "type authMimicryMenu/emailField ann@mail.test", "type authMimicryMenu/passwordField " + password, "click authMimicryMenu/" + button };
            var open = new[] { "until authMenu/mimicryButton [button]", "click authMenu/mimicryButton", "until authMimicryMenu/loginButton" };

            // The first login fails because no account exists yet; after closing the alert,
            // register uses the credentials still typed in the form.
            var first = host.Play(open.Concat(Form("secret1", "loginButton")).Concat(new[]
            {
                "until DefaultAlert/messageText \"invalidEmailOrPassword\"", "click DefaultAlert/closeButton", "click authMimicryMenu/registerButton",
                "until characterEditorMenu/saveButton [button]"
            }).ToArray());
            // Deleting player prefs makes the next run behave like another device: nothing is
            // remembered locally, but the store still holds the registered account.
            File.Delete(Path.Combine(host.DataFolder, "playerprefs.json"));
            // On the other device a wrong password fails, the recover menu opens with the email
            // already filled in from the login form, and after the mail alert the right password
            // logs in.
            var other = host.Play(open.Concat(Form("wrong12", "loginButton")).Concat(new[]
            {
                "until DefaultAlert/messageText \"invalidEmailOrPassword\"", "click DefaultAlert/closeButton",
                "click authMimicryMenu/recoverButton", "until recoverMimicryMenu/recoverEmailField [input \"ann@mail.test\"]",
                "click recoverMimicryMenu/recoverButton", "until DefaultAlert/messageText \"restoreEmailSent\"", "click DefaultAlert/closeButton"
            }).Concat(Form("secret1", "loginButton")).Append("until characterEditorMenu/saveButton [button]").ToArray());

            Assert.Contains("Success Mimicry login", first);
            Assert.Contains("account recovery mail for ann@mail.test", other);
            Assert.Contains("Success Mimicry login", other);
            // A single record means neither recovery nor the second login created a new account.
            Assert.Single(JArray.Parse(host.ReadData("playfab-store.json")));
        }

        [Fact]
        public void A3_AccountTabAddsAnEmailToTheGuestLogsOutAndDeletesTheAccount()
        {
            // Runs in-process so the test can open routes through Router and read UserService
            // state between UI steps.
            ResetScenes();
            Host.Start();
            UntilShown("authMenu/guestButton [button]");
            Host.Execute("click authMenu/guestButton");
            UntilShown("characterEditorMenu/saveButton [button]");
            // The character screen's settings button pushes this route with the account tab.
            Host.Run(() => Object.FindObjectOfType<Router>().Clear("/character/settings", SettingsMenu.CreateArguments(true)));
            UntilShown("settingsMenu/accountTab [button]");
            Host.Execute("click settingsMenu/accountTab");
            UntilShown("account/logoutButton [button]");
            // The guest's account tab has no Google link button, and opening settings on the
            // account tab keeps the general tab's controls off screen.
            Assert.DoesNotContain("linkGoogleButton", Host.Screen());
            Assert.DoesNotContain("general/musicSlider", Host.Screen());

            Host.Execute("click account/addMimicryAccountButton");
            Host.Execute("type addMimicryConfirmation/emailField bo@mail.test");
            Host.Execute("type addMimicryConfirmation/passwordField secret1");
            Host.Execute("click addMimicryConfirmation/addButton");
            // Adding an email turns the guest into a Mimicry account, which is why the guest id is
            // emptied.
            Until(() => UserService.AuthMethod == AuthMethod.Mimicry && !Host.Screen().Contains("addMimicryConfirmation/addButton"));
            Assert.Equal("", UserService.GuestId);

            // Logout needs the confirmation dialog; afterwards no method and no token are left.
            Host.Execute("click account/logoutButton");
            Host.Execute("click DefaultConfirmation/positiveButton");
            UntilShown("authMenu/guestButton [button]");
            Assert.Equal(AuthMethod.None, UserService.AuthMethod);
            Assert.Equal("", UserService.Token);

            // Logging back in with the added credentials shows they were attached to the same
            // account.
            Host.Execute("click authMenu/mimicryButton");
            UntilShown("authMimicryMenu/loginButton [button]");
            Host.Execute("type authMimicryMenu/emailField bo@mail.test");
            Host.Execute("type authMimicryMenu/passwordField secret1");
            Host.Execute("click authMimicryMenu/loginButton");
            UntilShown("characterEditorMenu/saveButton [button]");
            Host.Run(() => Object.FindObjectOfType<Router>().Clear("/character/settings", SettingsMenu.CreateArguments(true)));
            UntilShown("settingsMenu/accountTab [button]");
            Host.Execute("click settingsMenu/accountTab");
            Host.Execute("click account/deleteAccountButton");
            Host.Execute("click DefaultConfirmation/positiveButton");
            UntilShown("authMenu/guestButton [button]");
            // Deleting the account removes its record, so the added email is gone from the store.
            Assert.DoesNotContain("bo@mail.test", File.ReadAllText(Path.Combine(DataFolder, "playfab-store.json")));
        }

        [Fact]
        public void A4_PermanentlyBannedAccountShowsBanAlertAndAnOutdatedVersionTakesTheOutdatedPath()
        {
            using var host = new HostProcess();
            // Creates a guest so the store has one record to edit.
            host.Play(GuestToCreate);
            var store = JArray.Parse(host.ReadData("playfab-store.json"));
            // A ban reason with no BannedUntil stands for a ban without an end.
            store[0]["BanReason"] = "cheating";
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());

            var banned = host.Play("until BanAlert/userIdText", "screen", "click BanAlert/infoButton", "until DefaultAlert/messageText \"banInfo\"");
            // A ban ending three days from now gives a concrete expiry, and its year must appear
            // in the shown expiry text.
            var until = DateTime.UtcNow.AddDays(3);
            store[0]["BannedUntil"] = until;
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), store.ToString());
            var dated = host.Play("until BanAlert/expiresText", "screen");

            // A ban with no end reads as DateTime.MinValue, for which BanAlert hides the expiry; a dated ban shows it.
            Assert.DoesNotContain("BanAlert/expiresText", banned);
            Assert.Contains("BanAlert/userIdText \"UID: " + store[0]["PlayFabId"], banned);
            // The pattern allows any date text inside the quotes as long as the year follows it.
            Assert.Matches("BanAlert/expiresText \"[^\"]*" + until.Year, dated);

            // A fresh host whose title data demands a minimum version above the client must stop
            // at the versionOutdated alert and never route to /create.
            using var outdated = new HostProcess();
            Directory.CreateDirectory(outdated.DataFolder);
            File.WriteAllText(Path.Combine(outdated.DataFolder, "playfab-title-data.json"), "{\"min_version\": \"99.0.0\"}");
            var output = outdated.Play(GuestToCreate.Take(2).Append("until DefaultAlert/messageText \"versionOutdated\"").ToArray());

            Assert.DoesNotContain("Router: /create", output);
        }

        [Fact]
        public void ForgottenAccountClearsTheRememberedSignInAndShowsAccountNotFound()
        {
            using var host = new HostProcess();
            host.Play(GuestToCreate);
            // Emptying the store simulates the server losing the account while the device still
            // remembers the sign-in.
            File.WriteAllText(Path.Combine(host.DataFolder, "playfab-store.json"), "[]");

            host.Play("until DefaultAlert/messageText \"accountNotFound\"", "until authMenu/guestButton [button]");

            // Both remembered keys must be removed so the next start does not try the missing
            // account again.
            Assert.DoesNotContain("PlayFabToken", host.ReadData("playerprefs.json"));
            Assert.DoesNotContain("GuestId", host.ReadData("playerprefs.json"));
        }

        [Fact]
        public void ErrorCodesBecomeTheirExceptionsWithTheirLocalizedTexts()
        {
            ResetScenes();
            Host.Start();
            UntilShown("authMenu/guestButton [button]");
            var strings = GameManager.Instance.LocalizedStrings;
            // Wraps a PlayFabError in a PlayFabException; any details go under the Password key,
            // where the localized message looks for validation texts.
            PlayFabException Error(PlayFabErrorCode code, params string[] details) => new(new PlayFabError
            {
                Error = code,
                ErrorMessage = "m",
                ErrorDetails = details.Length == 0 ? null : new Dictionary<string, List<string>> { ["Password"] = details.ToList() }
            });

            // The localized text follows the recognized detail message: the length message alone
            // gives the length text, while an invalid-email message wins over the length one when
            // both are present.
            Assert.Equal(strings.invalidParamsPasswordInvalidLength, Error(PlayFabErrorCode.InvalidParams, "x", "Password must be between 6 and 100 characters.").LocalizedMessage);
            Assert.Equal(strings.invalidParamsEmailInvalid, Error(PlayFabErrorCode.InvalidParams, "Password must be between 6 and 100 characters.", "Email address is not valid.").LocalizedMessage);
            Assert.Equal(strings.emailAddressNotAvailable, Error(PlayFabErrorCode.EmailAddressNotAvailable).LocalizedMessage);
            Assert.Equal(strings.invalidEmailOrPassword, Error(PlayFabErrorCode.InvalidEmailOrPassword).LocalizedMessage);
            // The detail key is read as the reason and the value "never" as no end, which comes
            // back as DateTime.MinValue.
            var banned = new AccountBannedException(new PlayFabError
            {
                Error = PlayFabErrorCode.AccountBanned,
                ErrorDetails = new Dictionary<string, List<string>> { ["cheating"] = new() { "never" } }
            });
            Assert.Equal(("cheating", DateTime.MinValue), (banned.Reason, banned.Expires));
            // Each code set on a promise must fault its Task with exactly the listed type:
            // NoResultsFound counts as a connection error, FunctionFailed as a limit error, and
            // InvalidEmailOrPassword stays a plain PlayFabException.
            foreach (var (code, type) in new[]
            {
                (PlayFabErrorCode.ConnectionError, typeof(ConnectionErrorException)), (PlayFabErrorCode.NoResultsFound, typeof(ConnectionErrorException)),
                (PlayFabErrorCode.FunctionFailed, typeof(LimitExceededException)), (PlayFabErrorCode.AccountNotFound, typeof(AccountNotFoundException)),
                (PlayFabErrorCode.AccountBanned, typeof(AccountBannedException)), (PlayFabErrorCode.InvalidEmailOrPassword, typeof(PlayFabException))
            })
            {
                var promise = new PlayFabPromise<object>();
                promise.SetError(new PlayFabError { Error = code, ErrorDetails = new() { ["r"] = new() { "x" } } });
                // Task.Exception is an AggregateException, so the mapped exception is its
                // InnerException.
                Assert.IsType(type, promise.Task.Exception.InnerException);
            }
        }

        [Fact]
        public void RememberedSignInRules()
        {
            // Before any sign-in, and also with an unknown stored auth type, AuthMethod reads
            // None.
            Assert.Equal(AuthMethod.None, UserService.AuthMethod);
            PlayerPrefs.SetString("PlayFabAuthType", "Bogus");
            Assert.Equal(AuthMethod.None, UserService.AuthMethod);

            ResetScenes();
            Host.Start();
            UntilShown("authMenu/guestButton [button]");
            Host.Run(() => _ = UserService.LoginGuest());
            Until(() => UserService.AuthMethod == AuthMethod.Guest);
            var (guestId, playFabId) = (UserService.GuestId, UserService.PlayFabId);
            // For a guest the token is the guest id itself.
            Assert.Equal(guestId, UserService.Token);
            UserService.Logout();
            // Logout clears token and method but keeps the guest id, so the next guest login
            // returns the same PlayFab id.
            Assert.Equal(("", AuthMethod.None, guestId), (UserService.Token, UserService.AuthMethod, UserService.GuestId));
            Host.Run(() => _ = UserService.LoginGuest());
            Until(() => UserService.AuthMethod == AuthMethod.Guest);
            Assert.Equal(playFabId, UserService.PlayFabId);

            // Deleting the account empties the guest id while the token still holds the old value.
            Host.Run(() => _ = UserService.DeleteAccount());
            Until(() => UserService.GuestId == "");
            Assert.Equal(guestId, UserService.Token);
        }
    }
}
