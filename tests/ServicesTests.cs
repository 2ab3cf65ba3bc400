using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;
using ElteVan.Mimicry.IO;
using ElteVan.Mimicry.Utility.Security;
using Xunit;

namespace Tests
{
    public class ServicesTests : EngineTest
    {
        [System.Serializable]
        public class Sample
        {
            public int volume;
            public string name;
        }

        [Fact]
        public void V6_FileManagerWritesReadsAndDeletes()
        {
            var files = FileManager.Default;

            Assert.False(files.TryRead<Sample>("settings", out _));
            files.Write("settings", new Sample { volume = 7, name = "a" });
            Assert.True(File.Exists(Path.Combine(DataFolder, "settings.json")));
            Assert.True(files.TryRead<Sample>("settings", out var read));
            Assert.Equal((7, "a"), (read.volume, read.name));
            files.Delete("settings");
            Assert.False(files.Exists("settings"));
        }

        [Fact]
        public void V7_TimerChangesSurviveTheRpcEncryptionRoundTrip()
        {
            var password = (byte[])CryptoHelper.CreateVersionPassword("TimerManager");
            var changes = new[] { new KeyValuePair<string, ObscuredInt>("StartMatch", 4), new KeyValuePair<string, ObscuredInt>("BotCreation", 0) };

            var encrypted = CryptoHelper.EncryptRPCArgument(changes, password);
            var decrypted = CryptoHelper.DecryptRPCArgument<KeyValuePair<string, ObscuredInt>[]>(encrypted, password);

            Assert.Equal(changes.Select(c => (c.Key, (int)c.Value)), decrypted.Select(c => (c.Key, (int)c.Value)));
            var other = (byte[])CryptoHelper.CreateVersionPassword("ReportManager");
            Assert.ThrowsAny<System.Exception>(() => CryptoHelper.DecryptRPCArgument<KeyValuePair<string, ObscuredInt>[]>(encrypted, other));
        }
    }
}
