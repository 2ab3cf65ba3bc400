/*
 * Inspects the call stack at each Check call and records a description of the first stack that
 * does not match an expected calling chain. A timer delivers that message every 5 s, but only
 * while PhotonNetwork.InRoom holds. It posts the message to the synchronization context captured
 * by StartDetection, which raises Detected there with the message text. StartDetection must run
 * before the timer has a schedule; until Change is called it never fires. Only one message is
 * pending at a time, and any found before delivery are dropped.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;
using ElteVan.Mimicry.Utility.Extensions;
using ElteVan.Mimicry.Utility.Serialization;
using ElteVan.Mimicry.Utility.Threading;
using Photon.Pun;

namespace ElteVan.Mimicry.Utility.Security
{
    public static class DirectCallDetector
    {
        /// <summary>
        /// Starts with a no-op handler, so Invoke never runs on a null event.
        /// </summary>
        private static event Action<string> Detected = _ => { };
        
        private static SynchronizationContext unityContext;
        private static readonly Logger logger = Logger.Create(typeof(DirectCallDetector), LogLevel.Trace);
        
        /// <summary>
        /// Created without a due time, so Update does not run until StartDetection schedules it.
        /// Its callbacks run on thread-pool threads, not the captured context.
        /// </summary>
        private static readonly System.Threading.Timer timer = new System.Threading.Timer(Update);
        private static readonly MonitorSlim locker = new MonitorSlim();
        /// <summary>
        /// Holds the undelivered message; null means nothing is pending.
        /// </summary>
        private static ObscuredString lastMessage;
        
        /// <summary>
        /// Encrypted full locations of methods accepted as the bottom-most stack frame, compared
        /// against StackFrameInfo.FullLocation. Each key is re-randomized right after construction.
        /// </summary>
        private static readonly ObscuredString[] initialLocations = {
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"wrLCocOlWsK7w6vCksKAwqbDokvDrMOrworCgsKhw7h9wrvDncKIwoLCosO/AMKHw5jCmcKJwrvDn1fCscOawpnCisOhw5lewqbDj8KIwoLDo8Kse8Ksw4fCiMKeworDoknCq8OAwpnDicKaw4UCw6LDuMKZwpXCvMOlQcKswpPDjcOJw7/Coh7DrMKew5DDh8KMw7lCwrbDm8KOwoLDssOiS8K3w5rCjsKGwqPCoA7CksObwp7Ci8Kmw69lwqfDl8KowojCpMOpQMO/w4DCicKLwqM="),
                    (char[])Bytes.FromBase64(@"w6fDj8KMLsOCwq7DvA=="))
                .Also(it => it.RandomizeCryptoKey()),
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"XhXCq8OewpjCgWxsEsKsw4/Dj8KXZ38OwrLDqcKOwrZtfg/Cq8OEwoTDqktlDcKtw4HChMKJbX0ewozDj8KZwrAuKy7CrMODwpXCvUdlHMKrw4TChMOqQWQJwqfDp8KOwqB3Zx7DrsKKwrfCoXB4EsKtw4TDnMO0LDtVw7LChMORw6giSA7CrsOewpTCtmc2FcKnw5/ClcK2Y2dXw6LDusKUwqZuYhjCicOPwpjCkG1gHsKswpfCj8Kxbmc="),
                    (char[])Bytes.FromBase64(@"C3vDgsKqw6HDhAI="))
                .Also(it => it.RandomizeCryptoKey()),
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"cjV8w5XDv8K5w7BoKXvDlcOkwr3CqlgGZ8Odw7vCvcK9SSB9w7/DpsKywqpPKmPDkMOswq7DsH4tbsOOw6jCv8KqWDchw6nDpcKowrdQJHvDmcOKwrTCv08kbMOIw6zCrsKSUiZgw5HDpsKowrdSK0fDncOnwrjCslg3IcOpw7nCuMK/SSAjwpzDhsKswq1UM2rCksOcwrDCqlQobsOIw6zCn8K2XDduw5/DvcK5wqx+KmHDiMO7wrPCslEgfcKQwqnCisK7TzZmw5PDp8Ohw64TdSHCjMKnw6zDsh0GesOQw73CqcKsWHhhw5nDvMKowqxcKSPCnMOZwqnCvFEsbMO3w6zCpcKKUi5qw5LCtMKywqtRKQ=="),
                    (char[])Bytes.FromBase64(@"PUUPwrzCicOcw54="))
                .Also(it => it.RandomizeCryptoKey()),
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"wqBLwo0XwqMVw7DCulfCihfCuBHCqsKKeMKWH8KnEcK9wptewow9wroewqrCnVTCkhLCsALDsMKsU8KfDMK0E8KqwopJw5ArwrkEwrfCglrCihvClhjCv8KdWsKdCsKwAsKSwoBYwpETwroEwrfCgFXCth/CuxTCssKKScOQK8KlFMK/wptewr8cwrwcwrfCm0LCtxDCpQXCqsODG8KxDsKmGcKowooVwqsSwqEZwrPCjk/Cmz3CvRHCrMKOWMKKG8KnM8KxwoFPwowRwrkcwrvCnRfDnijCsALCrcKGVMKQQ8OlXsOuw4ELw5BOw7lQwp3CmlfCigvCpxXDo8KBXsKLCsKnEcKyw4Mbwq4LwrccwrfCjHDCmwfCgR/CtcKKVcODEMKgHMKy"),
                    (char[])Bytes.FromBase64(@"w687w75+w5Vww54="))
                .Also(it => it.RandomizeCryptoKey()),
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"fi/Ch8OJZXQvfjLChsKTWnJuWijChsO1a3RlQiLCmsKTTHN5SyPCvcONbnt1S2vDiMOtYnV1QSnCvcOTY254YCLCnMOKZWhqRynCj8KRKkxkXDTCgcOSZCcxAHfDhsKNJCotDgTCncORfm9zS3rChsOYf25zTyvDhMKdWm9jQi7Ci8O2b2NVQSzCjcOTN3R0Qis="),
                    (char[])Bytes.FromBase64(@"LkfDqMK9ChoB"))
                .Also(it => it.RandomizeCryptoKey()),
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"w60wwoUawrbClR/DrS3ChEDCicKTXsOJN8KEJsK4wpVVw5E9wphAwp3CkkLDjTnCng3CscOXEcOtMMKFGsK2wpVkw5Mxwp4XwpfCnkXDijfCmAXCsMKVVsKReMK8C8KrwohYw5I2w5dew7fDix/CjXbDmkLDucK4RMORLMKfHMK8w4Zfw5gtwp4cwrjClx3CnQjCnwzCtcKSUsO2PcKTOsK2wpBUw5NlwoQbwrXClw=="),
                    (char[])Bytes.FromBase64(@"wr1Yw6puw5nDuzE="))
                .Also(it => it.RandomizeCryptoKey()),
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"McOsw7vCh0pHw7BPw4nDtMKKaVTDvADDrMK0wq5gR8OrJ8Ohw7jCtnhSw6JPw5XDqsKabVLDt03CoMOKwpJtX8OUAMOiwrbDnlpDw6ASw6nDtcKQMRbCvFHCrsKqw5A8CsKyIsO1w7bCinlUw7dcw67Dv8KLeFTDsw3CrMK6wq55RMO+CMOjw5HCm3Vyw70Kw6XDtMODYlPDvg0="),
                    (char[])Bytes.FromBase64(@"YcKAwprDvgwmwpI="))
                .Also(it => it.RandomizeCryptoKey()),
        };
        
        /// <summary>
        /// Encrypted full locations of methods outside the caller's assembly that may still call
        /// the method that called Check.
        /// </summary>
        private static readonly ObscuredString[] callerLocations = {
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"wpTDhlLDhEsuAsKVw5pHw5xLIFjCrsOQT8KefDZCwrPDlkzDlWMmWMKvw5BFw7lAJUPDqcO2T8OGQShJw6vCn0zDg00sXsKrw5ZDwpwOFUnCtcOMSMOfQH4Yw6nCjw/CgABzAMOnw7xUw5xaNl7CosKCT8OVWzdewqbDkw3CkH42TsKrw5ZCw7tLOnjCqMOURMOeEyEbw7DDnhTDkxt1HcO+wowVw5UeexU="),
                    (char[])Bytes.FromBase64(@"w4fCvyHCsC5DLA=="))
                .Also(it => it.RandomizeCryptoKey()),
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"BsKECTBzT8KEHMKYDjBoS8OeLMK3Ejh3S8OJPcKRCBpqRMOeO8KbFjVgWMKEHcKGGzBxWcKEAMKaDjx3S8OJPcKVGDVgBMOjJ8KAHytkScOeZcOUNSl2Q8OcLMOaLzVxQ8OHKMKAHxptS8OYKMKXDjx3acOFJ8KACDZpRsOPO8OYWg9gWMOZIMKbFGQ1BMKaZ8OEVGkpCsOpPMKYDix3T8KXJ8KRDy13S8OGZcOUKixnRsODKsK/HyBRRcOBLMKaRzdwRsOG"),
                    (char[])Bytes.FromBase64(@"ScO0elkFKsKq"))
                .Also(it => it.RandomizeCryptoKey()),
        };
        
        /// <summary>
        /// Encrypted method names accepted for the bottom-most frame when it is in the same
        /// assembly as this class.
        /// </summary>
        private static readonly ObscuredString[] initialMethods = {
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"dcKkwrPCq8OA"),
                    (char[])Bytes.FromBase64(@"NMOTw5LDgMKlwrTDgA=="))
                .Also(it => it.RandomizeCryptoKey()),
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"w6jDj30jw4E="),
                    (char[])Bytes.FromBase64(@"wrvCuxxRwrXCnMO8"))
                .Also(it => it.RandomizeCryptoKey()),
            ObscuredString.FromEncrypted(
                    (char[])Bytes.FromBase64(@"wpTDuXzCocKowp0="),
                    (char[])Bytes.FromBase64(@"w4HCiRjDgMOcw7jCmg=="))
                .Also(it => it.RandomizeCryptoKey()),
        };
        
        public static void StartDetection(Action<string> callback)
        {
            // Captures the current thread's context so RaiseDetected later runs on this thread
            // rather than on the timer thread.
            unityContext = SynchronizationContext.Current;
            Detected += callback;
            timer.Change(0, 5000);
        }

        /// <summary>
        /// NoInlining keeps Check as its own frame 0; if it were inlined, frame 0 would be its
        /// caller and the first test would fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Check()
        {
            var stackTrace = new StackTrace();
            var frameCount = stackTrace.FrameCount;
            if (frameCount <= 0)
            {
                SetLastMessage("StackTrace is empty");
                return;
            }

            var firstInfo = stackTrace.GetInfo(0);

            // Frame 0 must be Check itself; a one-frame stack means nothing called it.
            if (frameCount == 1 || firstInfo.Type != typeof(DirectCallDetector) || firstInfo.MethodName != nameof(Check))
            {
                SetLastMessage($"Direct call of this frame {firstInfo.FullLocation}");
                return;
            }

            var secondInfo = stackTrace.GetInfo(1);

            if (frameCount == 2)
            {
                SetLastMessage($"Direct call of calling frame {secondInfo.FullLocation}");
                return;
            }

            var thirdInfo = stackTrace.GetInfo(2);

            // Frame 2, the caller of whoever called Check, must share frame 1's assembly or be
            // listed in callerLocations. Because && binds tighter than ||, the count test stands
            // alone: a stack of exactly three frames is always flagged.
            if (frameCount == 3 || thirdInfo.Assembly != secondInfo.Assembly && Array.IndexOf(callerLocations, thirdInfo.FullLocation) == -1)
            {
                SetLastMessage($"Incorrect call of calling frame {secondInfo.Location} by caller frame {thirdInfo.FullLocation}");
                return;
            }
            
            var lastInfo = stackTrace.GetInfo(frameCount - 1);

            // For example, with five frames, frame 4 is the bottom-most. It passes if it is in
            // Check's assembly and its name is in initialMethods, or failing that, if its full
            // location is in initialLocations.
            if (lastInfo.Assembly != firstInfo.Assembly || Array.IndexOf(initialMethods, lastInfo.MethodName) == -1)
            {
                if (Array.IndexOf(initialLocations, lastInfo.FullLocation) == -1)
                {
                    SetLastMessage($"Incorrect call of calling frame {secondInfo.Location} by initial frame {lastInfo.FullLocation}");
                    return;
                }
            }
        }
        
        private static StackFrameInfo GetInfo(this StackTrace stackTrace, int index)
        {
            return new StackFrameInfo(stackTrace.GetFrame(index));
        }
        
        private static void SetLastMessage(string message)
        {
            // TryEnter does not block, so a message found while the timer holds the lock is
            // dropped. Only the first message is kept until Update clears it.
            if (locker.TryEnter())
            {
                if (lastMessage == null)
                {
                    lastMessage = message;
                }
                locker.Exit();
            }
        }
        
        private static void Update(object state)
        {
            // Outside a room, the pending message is kept for a later tick. Clearing it after
            // posting lets SetLastMessage record the next one.
            if (PhotonNetwork.InRoom && locker.TryEnter())
            {
                if (lastMessage != null)
                {
                    unityContext.Post(RaiseDetected, lastMessage);
                    lastMessage = null;
                }
                locker.Exit();
            }
        }

        private static void RaiseDetected(object state)
        {
            Detected.Invoke(state.ToString());
        }
    }
}
