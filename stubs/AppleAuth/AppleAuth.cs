// Stand-in for the Sign in with Apple plugin (plain stand-in: its credential and error interfaces; one
// type of each namespace the code imports).
namespace AppleAuth
{
    public interface IAppleAuthManager
    {
    }
}

namespace AppleAuth.Interfaces
{
    public interface IAppleError
    {
        int Code { get; }
        string Domain { get; }
        string LocalizedDescription { get; }
        string LocalizedRecoverySuggestion { get; }
        string LocalizedFailureReason { get; }
    }

    public interface ICredential
    {
        string User { get; }
    }

    public interface IAppleIDCredential : ICredential
    {
    }
}

namespace AppleAuth.Enums
{
    public enum LoginOptions
    {
        None = 0,
        IncludeFullName = 1,
        IncludeEmail = 2
    }
}

namespace AppleAuth.Native
{
    public class PayloadDeserializer
    {
    }
}

namespace AppleAuth.Extensions
{
    public static class AppleErrorExtensions
    {
    }
}
