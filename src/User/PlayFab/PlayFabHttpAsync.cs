/*
 * Turns the callback-based PlayFabHttp simple GET, POST and PUT calls into awaitable tasks.
 * Request bodies are serialized to JSON and UTF-8 encoded, and responses are decoded and parsed
 * with PlayFabJsonUtility; the string Put overload sends and returns raw UTF-8 text instead. A
 * TaskCompletionSource subclass bridges the callbacks: success completes the task with the
 * response bytes, and failure faults it.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using PlayFab.Internal;

namespace ElteVan.Mimicry.User.PlayFab
{
    public static class PlayFabHttpAsync
    {
        /// <summary>
        /// Awaiting the task rethrows the HttpRequestException set by the error callback.
        /// </summary>
        public static async Task<TResult> Get<TResult>(string url)
        {
            PlayFabHttpTaskCompletionSource taskCompletionSource = new PlayFabHttpTaskCompletionSource();
            PlayFabHttp.SimpleGetCall(url, taskCompletionSource.SetResult, taskCompletionSource.SetError);
            byte[] responseBytes = await taskCompletionSource.Task;
            return FromBytes<TResult>(responseBytes);
        }

        public static async Task<TResult> Post<TArg, TResult>(string url, TArg data)
        {
            byte[] dataBytes = ToBytes(data);
            PlayFabHttpTaskCompletionSource taskCompletionSource = new PlayFabHttpTaskCompletionSource();
            PlayFabHttp.SimplePostCall(url, dataBytes, taskCompletionSource.SetResult, taskCompletionSource.SetError);
            byte[] responseBytes = await taskCompletionSource.Task;
            return FromBytes<TResult>(responseBytes);
        }

        public static async Task<TResult> Put<TArg, TResult>(string url, TArg data)
        {
            byte[] dataBytes = ToBytes(data);
            PlayFabHttpTaskCompletionSource taskCompletionSource = new PlayFabHttpTaskCompletionSource();
            PlayFabHttp.SimplePutCall(url, dataBytes, taskCompletionSource.SetResult, taskCompletionSource.SetError);
            byte[] responseBytes = await taskCompletionSource.Task;
            return FromBytes<TResult>(responseBytes);
        }

        /// <summary>
        /// Skips JSON entirely: the string is sent as UTF-8 and the response is returned as decoded
        /// text.
        /// </summary>
        public static async Task<string> Put(string url, string data)
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            PlayFabHttpTaskCompletionSource taskCompletionSource = new PlayFabHttpTaskCompletionSource();
            PlayFabHttp.SimplePutCall(url, dataBytes, taskCompletionSource.SetResult, taskCompletionSource.SetError);
            byte[] responseBytes = await taskCompletionSource.Task;
            return Encoding.UTF8.GetString(responseBytes);
        }

        private static byte[] ToBytes<T>(T data)
        {
            string json = PlayFabJsonUtility.ToJson(data);
            return Encoding.UTF8.GetBytes(json);
        }

        private static T FromBytes<T>(byte[] bytes)
        {
            string json = Encoding.UTF8.GetString(bytes);
            return PlayFabJsonUtility.Parse<T>(json);
        }
    }

    /// <summary>
    /// SetResult matches the success callback's byte-array signature, and SetError adapts the
    /// string error callback.
    /// </summary>
    public class PlayFabHttpTaskCompletionSource : TaskCompletionSource<byte[]>
    {
        /// <summary>
        /// Wraps the error text in an HttpRequestException, so awaiting callers can catch failures
        /// as exceptions.
        /// </summary>
        public void SetError(string error)
        {
            SetException(new HttpRequestException(error));
        }
    }
}
