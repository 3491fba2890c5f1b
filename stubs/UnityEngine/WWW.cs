// Stand-in for Unity's WWW: HTTP GET/POST with headers through HttpClient and file:// reads, run in the background; yielding it waits until done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        byte[] data = new byte[0];
        long received;
        long expected = -1;
        string failure;
        volatile bool done;

        public string url { get; private set; }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Fetch(postData, headers));
        }

        public override bool keepWaiting => !done;
        public bool isDone => done;
        public int bytesDownloaded => (int)Interlocked.Read(ref received);
        /// <summary>
        /// Until the download finishes this gives an empty array, and text an empty string, where
        /// Unity throws because the download is not yet complete.
        /// </summary>
        public byte[] bytes => done ? data : new byte[0];
        public string error => done ? failure : null;

        public float progress
        {
            get
            {
                if (done) return 1f;
                long length = Interlocked.Read(ref expected);
                return length > 0 ? Mathf.Min(0.99f, (float)Interlocked.Read(ref received) / length) : 0f;
            }
        }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = url.Substring(7);
                    if (!File.Exists(path))
                    {
                        failure = "Couldn't open file " + path;
                        return;
                    }
                    using (FileStream stream = File.OpenRead(path)) await Read(stream, stream.Length);
                    return;
                }
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        string reason = new HttpResponseMessage(response.StatusCode).ReasonPhrase ?? response.ReasonPhrase;
                        failure = (int)response.StatusCode + " " + reason;
                        return;
                    }
                    using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                        await Read(stream, response.Content.Headers.ContentLength ?? -1);
                }
            }
            catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError)
            {
                failure = "Couldn't resolve host name";
            }
            catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.ConnectionError)
            {
                failure = "Cannot connect to destination host";
            }
            catch (OperationCanceledException)
            {
                failure = "Aborted";
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finally
            {
                done = true;
            }
        }

        async Task Read(Stream stream, long length)
        {
            Interlocked.Exchange(ref expected, length);
            var memory = new MemoryStream();
            var buffer = new byte[16384];
            int n;
            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
            {
                memory.Write(buffer, 0, n);
                Interlocked.Add(ref received, n);
            }
            data = memory.ToArray();
        }

        /// <summary>
        /// The threeD and stream arguments are ignored and only WAV data is decoded; any other data
        /// logs an error and yields an empty clip.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            string name = Path.GetFileNameWithoutExtension(url.Split('?')[0]);
            try
            {
                return AudioClip.FromWav(name, bytes);
            }
            catch (Exception e)
            {
                Debug.LogError("Cannot create an audio clip from " + url + ": " + e.Message);
                return new AudioClip { name = name };
            }
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            texture.LoadImage(bytes);
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
