// Stand-in for the NativeShare plugin (plain stand-in: only its result values).
public class NativeShare
{
    public enum ShareResult
    {
        Unknown,
        Shared,
        NotShared
    }
}
