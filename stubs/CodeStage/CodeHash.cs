// Stand-in for CodeStage Anti-Cheat's code hash generator (plain stand-in: there is no built bundle to
// hash here, so the platform is not compatible and a generation answers with an error).
using System.Threading.Tasks;

namespace CodeStage.AntiCheat.Genuine.CodeHash
{
    public static class CodeHashGenerator
    {
        public static bool IsTargetPlatformCompatible() => false;

        public static Task<HashGeneratorResult> GenerateAsync(int maxThreads = 1) => Task.FromResult(HashGeneratorResult.FromError("Incorrect platform."));
    }

    public class HashGeneratorResult
    {
        public bool Success => ErrorMessage == null;
        public string ErrorMessage { get; private set; }
        public string SummaryHash { get; private set; }
        public string[] FileHashes { get; private set; }
        public double DurationSeconds { get; private set; }

        public static HashGeneratorResult FromError(string errorMessage) => new HashGeneratorResult { ErrorMessage = errorMessage };
    }
}
