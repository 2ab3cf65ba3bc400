// Stand-in for PlayFab.Internal (the SDK's plain HTTP helpers): a working replacement; file:// URLs
// (the upload URLs the local store hands out) are read and written in the data folder.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;

namespace PlayFab.Internal
{
    public static class PlayFabWebRequest
    {
        public static RemoteCertificateValidationCallback CustomCertValidationHook;
    }

    public static class PlayFabHttp
    {
        private static HttpClient client;

        public static void SimpleGetCall(string fullUrl, Action<byte[]> successCallback, Action<string> errorCallback) =>
            Send(HttpMethod.Get, fullUrl, null, successCallback, errorCallback);

        public static void SimplePostCall(string fullUrl, byte[] payload, Action<byte[]> successCallback, Action<string> errorCallback) =>
            Send(HttpMethod.Post, fullUrl, payload, successCallback, errorCallback);

        public static void SimplePutCall(string fullUrl, byte[] payload, Action<byte[]> successCallback, Action<string> errorCallback) =>
            Send(HttpMethod.Put, fullUrl, payload, successCallback, errorCallback);

        private static void Send(HttpMethod method, string url, byte[] payload, Action<byte[]> successCallback, Action<string> errorCallback)
        {
            var context = SynchronizationContext.Current;
            // The request runs on a pool thread, and each callback is posted to the caller's
            // synchronization context, or to another pool thread when there is none; the SDK
            // instead completes its Unity web requests on the main thread.
            Task.Run(async () =>
            {
                try
                {
                    var uri = new Uri(url);
                    byte[] response;
                    if (uri.IsFile)
                    {
                        if (method == HttpMethod.Get)
                        {
                            response = await File.ReadAllBytesAsync(uri.LocalPath);
                        }
                        else
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(uri.LocalPath));
                            await File.WriteAllBytesAsync(uri.LocalPath, payload);
                            response = Array.Empty<byte>();
                        }
                    }
                    else
                    {
                        client ??= new HttpClient(new HttpClientHandler
                        {
                            ServerCertificateCustomValidationCallback = (_, certificate, chain, errors) =>
                                PlayFabWebRequest.CustomCertValidationHook?.Invoke(null, certificate, chain, errors) ?? errors == SslPolicyErrors.None
                        });
                        using var request = new HttpRequestMessage(method, uri);
                        if (payload != null)
                        {
                            request.Content = new ByteArrayContent(payload);
                        }
                        using var message = await client.SendAsync(request);
                        message.EnsureSuccessStatusCode();
                        response = await message.Content.ReadAsByteArrayAsync();
                    }
                    Post(context, () => successCallback(response));
                }
                catch (Exception e)
                {
                    Post(context, () => errorCallback(e.Message));
                }
            });
        }

        internal static void Post(SynchronizationContext context, Action action)
        {
            if (context != null)
            {
                context.Post(_ => action(), null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => action());
            }
        }
    }
}
