/*
 * Loads content over the network, from disk and from Resources through coroutines that report back
 * by callback, mostly as an integer code plus a typed value. The static entry points start their
 * coroutines on the one instance set in Awake, so a WWWHelper component must exist before they are
 * called. DoGetContent downloads a file into persistentDataPath only when no copy is there yet,
 * saves it, and, unless it stopped on an error, continues into DoLoadFile, which reads the file
 * back according to the requested type. IsConnected refreshes the shared network and status fields
 * that GetNetworkType later reads. OnProcessChanged receives progress values from both downloads
 * and file loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

public class WWWHelper : MonoBehaviour
{
    /// <summary>
    /// process is the WWW progress value, from 0 to 1, at the moment it changed.
    /// </summary>
    public delegate void ProcessChangedDelegate(Status status, float process);

    public static event ProcessChangedDelegate OnProcessChanged;

    /// <summary>
    /// The callbacks pass these numbers as plain ints. For example, 402 matches TimeOut, 404
    /// matches FileNotFound, 408 matches IOException, and success is passed as 1.
    /// </summary>
    public enum Status
    {
        Connecting = 0,
        Success,
        Opening,
        Downloading,
        NoInternet = 401,
        TimeOut,
        Unauthorized,
        FileNotFound,
        PasserError,
        UrlNotExit,
        UnknowError,
        IOException
    }
    // Singleton Instance
    static WWWHelper instance { get; set; }

    /// <summary>
    /// Each Awake overwrites the instance, so the component that woke most recently serves every
    /// static call.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// IsConnected writes network and status on each read, and GetNetworkType reads network from
    /// the last such call.
    /// </summary>
    public NetworkReachability network;
    public Status status;
    string networkType;
    static bool isConnected;
    static Thread getContent;
    public string noInternetNotice = "Please check your internet connection...";

    /// <summary>
    /// Without an instance, the callback gets 407 at once and nothing is requested.
    /// </summary>
    public static void GetContent<T>(Action<int, T> result, string url, string fileName, float timeOut = 5f) where T : class
    {
        if (instance)
        {
            instance.StartCoroutine(DoGetContent<T>(result, url, fileName, timeOut));
        }
        else
        {
            Debug.LogError("[WWWHelper] is NULL");
            if (result != null)
            {
                result(407, null);
            }
        }
    }

    /// <summary>
    /// Results: 1 with the loaded content, 401 for no connection or an unresolved host, 402 for a
    /// stalled download, 406 for other WWW errors, 407 or 408 when saving fails, or whatever
    /// DoLoadFile reports.
    /// </summary>
    public static IEnumerator DoGetContent<T>(Action<int, T> result, string url, string fileName, float timeOut = 5f) where T : class
    {
        float elapsedTime = 0;
        float lastProcess = 0;

        var path = Application.persistentDataPath + "/" + fileName;
        // A cached file or an empty url skips the download and goes straight to DoLoadFile at the
        // end.
        if (!File.Exists(path) && !string.IsNullOrEmpty(url))
        {
            if (IsConnected)
            {
                int lastbytesDownloaded = 0;
                float lastTimeDownload = Time.time;
                float totalTimeDownload = 0f;
                float speedDownload = 0f;
                float avgSpeedDownload = 0f;
                float fileSize = 0f;

                using (var www = new WWW(url))
                {
                    while (!www.isDone || www.progress < 1f)
                    {
                        // elapsedTime counts only time without progress. It resets whenever
                        // progress moves, so timeOut is the longest allowed stall, not a limit on
                        // the whole download.
                        if (lastProcess == www.progress)
                        {
                            elapsedTime += Time.deltaTime;
                        }
                        else
                        {
                            elapsedTime = 0f;
                            lastProcess = www.progress;
                            
                            var downloadedKB = (www.bytesDownloaded - lastbytesDownloaded) / 1024f;
                            // A speed sample is taken only when more than 0.25 s have passed since
                            // the last one and new bytes arrived. speedDownload holds the KB
                            // received since that last sample.
                            bool isUpdateSpeed = Time.time - lastTimeDownload > 0.25f && downloadedKB > 0;
                            if (isUpdateSpeed)
                            {
                                speedDownload = downloadedKB;
                                totalTimeDownload += 0.25f;
                                lastTimeDownload = Time.time;
                                lastbytesDownloaded = www.bytesDownloaded;
                                
                                // totalTimeDownload grows by a fixed 0.25 per sample, not by the
                                // real gap. Example: 3 samples with 768 KB received give 768 /
                                // 0.75 = 1024 KB/s, and fileSize is 0.75 MB.
                                avgSpeedDownload = lastbytesDownloaded / 1024f / totalTimeDownload;
                                fileSize = lastbytesDownloaded / 1024f / 1024f;
                            }
                            
                            if (OnProcessChanged != null)
                            {
                                OnProcessChanged(Status.Downloading, lastProcess);
                            }
                        }

                        // Analytics gets the url trimmed by HideUrl, while the log line uses only
                        // the file name.
                        if (elapsedTime >= timeOut)
                        {
                            AnalyticsHelper.LoadContentError("TimeOut");
                            AnalyticsHelper.DownloadContentFail(HideUrl(url), "TimeOut", avgSpeedDownload, fileSize, elapsedTime);
                            
                            UILog.LogError("[DoGetContent] " + fileName + " TimeOut");
                            result(402, null);
                            yield break;
                        }

                        yield return null;
                    }

                    // An unresolved host is reported as 401, the same as having no connection.
                    // Every other WWW error becomes 406.
                    if (www.isDone && !string.IsNullOrEmpty(www.error))
                    {
                        AnalyticsHelper.LoadContentError(www.error);
                        AnalyticsHelper.DownloadContentFail(HideUrl(url), www.error, avgSpeedDownload, fileSize, elapsedTime);

                        UILog.LogError("[DoGetContent] " + www.error);
                        if (www.error.Contains("Couldn't resolve host name"))
                            result(401, null);
                        else
                            result(406, null);

                        yield break;
                    }
                    else if (www.isDone && string.IsNullOrEmpty(www.error) && www.bytes.Length > 0)
                    {
                        // The analytics time passed here is the summed 0.25 s samples, not the
                        // wall-clock duration.
                        AnalyticsHelper.DownloadContentDone(HideUrl(url), "Done", avgSpeedDownload, fileSize, totalTimeDownload);
                        try
                        {
                            var contentData = www.bytes;
                            // This branch runs only when the file appeared during the download.
                            // Create truncates, so no tail of the old file stays.
                            if (File.Exists(path))
                            {
                                UILog.Log("[DoGetContent] Override: " + fileName + "\n" + path, false);
                                using (var stream = File.Open(path, FileMode.Create))
                                {
                                    stream.Write(contentData, 0, contentData.Length);
                                    stream.Close();
                                    stream.Dispose();
                                }
                            }
                            else
                            {
                                UILog.Log("[DoGetContent] Create: " + fileName + "\n" + path, false);
                                using (var stream = File.Create(path))
                                {
                                    stream.Write(contentData, 0, contentData.Length);
                                    stream.Close();
                                    stream.Dispose();
                                }
                            }
                        }
                        catch (IOException io)
                        {
                            AnalyticsHelper.LoadContentError(io.Message);
                            
                            // Uses UIMesBox's instance without a null check; if the popup
                            // throws, the exception leaves the coroutine and result is never
                            // called.
                            UIMesBox.Show("Oops...!", string.Format("Sorry, we couldn't save content because the operating system had this error when using the disk: {0}", io.Message), string.Empty, showCloseButton: true);
                            result(408, null);
                            yield break;
                        }
                        catch (Exception e)
                        {
                            AnalyticsHelper.LoadContentError(e.Message);
                            result(407, null);
                            yield break;
                        }

                        // If the file is not visible yet, this waits one frame and then goes on to
                        // DoLoadFile in either case.
                        if (!File.Exists(path))
                        {
                            UILog.Log("[DoGetContent]: Wait create: " + fileName, false);
                            yield return null;
                        }
                    }

                    // This line is reached only when the download finished without a timeout or an
                    // error return.
                    if (UILog.isDebugMode)
                        www.Dispose();
                }
            }
            else
            {
                // The connection test happens only when a download is needed, so cached files
                // still load offline.
                AnalyticsHelper.LoadContentError("No internet");
                result(401, null);
                
                yield break;
            }
        }
        
        // This is reached from a cached file, a saved download, or a download that finished with
        // no error and no bytes. In the last case nothing was written, and DoLoadFile reports 404.
        // deleteIfError is true, so a cached file that loads empty is removed and is fetched again
        // on the next call.
        yield return DoLoadFile(result, path, true);
    }

    /// <summary>
    /// This has the same instance check as GetContent: without an instance, the callback gets 407
    /// at once.
    /// </summary>
    public static void Post<T>(string url, byte[] bytesData, Dictionary<string, string> headersData, Action<int, T> result, float timeOut = 5f) where T : class
    {
        if (instance)
        {
            instance.StartCoroutine(DoPost(url, bytesData, headersData, result, timeOut));
        }
        else
        {
            Debug.LogError("[WWWHelper] is NULL");
            if (result != null)
            {
                result(407, null);
            }
        }
    }

    /// <summary>
    /// Unlike DoGetContent, the timeout counts total time since the request started, even while
    /// data is arriving. A successful response is parsed from JSON into T and passed with code 1.
    /// </summary>
    public static IEnumerator DoPost<T>(string url, byte[] bytesData, Dictionary<string, string> headersData, Action<int, T> result, float timeOut) where T : class
    {
        if (IsConnected)
        {
            float elapsedTime = 0;
            using (var www = new WWW(url, bytesData, headersData))
            {
                while (!www.isDone || www.progress < 1f)
                {
                    elapsedTime += Time.deltaTime;
                    if (elapsedTime >= timeOut)
                    {
                        UILog.LogError("[Post]:\nUrl: " + HideUrl(url) + "\nError: Time out");
                        result(402, null);
                        yield break;
                    }

                    yield return null;
                }

                if (www.isDone && !string.IsNullOrEmpty(www.error))
                {
                    UILog.LogError("[Post]:\nUrl: " + HideUrl(url) + "\nError: " + www.error);
                    // Here an unresolved host maps to 406, not the 401 that DoGetContent uses. An
                    // error text containing "401 Unauthorized" maps to 403, and any other error
                    // maps to 407.
                    if (www.error.Contains("Couldn't resolve host name"))
                        result(406, null);
                    else if (www.error.Contains("401 Unauthorized")) // Unauthorized
                        result(403, null);
                    else
                        result(407, null);

                    yield break;
                }
                else if (www.isDone && string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                {
                    try
                    {
                        UILog.Log("[Post]:\nUrl: " + HideUrl(url) + "\nResult: " + www.text, false);
                        // JsonUtility fills a new T from the response text. A parse exception is
                        // caught below and also answered with 405.
                        var data = JsonUtility.FromJson<T>(www.text);
                        // A body that maps to null is answered like a parse failure.
                        if (data != null)
                        {
                            result(1, data);
                            yield break;
                        }
                        result(405, null);
                    }
                    catch (Exception e)
                    {
                        UILog.LogError("[Post]:\nUrl: " + HideUrl(url) + "\nError: " + e.Message + "\n" + e.StackTrace);
                        result(405, null);
                        yield break;
                    }
                }
                else
                {
                    // This is reached when the request finished without an error but returned an
                    // empty body.
                    UILog.LogError("[Post]:\nUrl: " + HideUrl(url) + "\nUnkown");
                    result(407, null);
                    yield break;
                }
            }
        }
        else
        {
            UILog.LogError("[Post]:\nUrl: " + HideUrl(url) + "\nError: NoInternet!");
            result(401, null);
            yield break;
        }
    }

    // Download Image
    public static void DownloadImg(string url, Action<Sprite> result)
    {
        // Without an instance, the callback gets null right away.
        if (instance)
        {
            instance.StartCoroutine(DoDownloadImg(url, result));
        }
        else
        {
            Debug.LogError("[WWWHelper] is NULL");
            if (result != null)
            {
                result(null);
            }
        }
    }

    /// <summary>
    /// There is no connectivity check and no timeout, so this waits as long as the request runs.
    /// The callback gets a sprite with a centred pivot, or null on any error.
    /// </summary>
    public static IEnumerator DoDownloadImg(string _url, Action<Sprite> result)
    {
        using (var www = new WWW(_url))
        {
            while (!www.isDone) yield return null;
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                try
                {
                    // The 1x1 texture is a placeholder. LoadImageIntoTexture resizes it to the
                    // image, and the sprite rect is read only after that.
                    Texture2D contentTexture = new Texture2D(1, 1);
                    www.LoadImageIntoTexture(contentTexture);
                    result(Sprite.Create(contentTexture, new Rect(0, 0, contentTexture.width, contentTexture.height), new Vector2(0.5f, 0.5f)));
                }
                catch (Exception e)
                {
                    UILog.Log("[DownloadImg]: " + e.Message, false);
                    result(null);
                }
            }
            else
            {
                result(null);
            }
        }
    }

    /// <summary>
    /// Every failure, including no connection, an empty url or a timeout, reaches the callback as
    /// null. A body that is empty but error-free is passed on as an empty string. The timeout
    /// counts total elapsed time.
    /// </summary>
    public static IEnumerator DoDownloadText(Action<string> result, string url, float timeOut = 5f)
    {
        float elapsedTime = 0;

        if (IsConnected && !string.IsNullOrEmpty(url))
        {
            using (var www = new WWW(url))
            {
                while (!www.isDone)
                {
                    elapsedTime += Time.deltaTime;
                    if (elapsedTime >= timeOut)
                    {
                        UILog.LogError("[DoDownloadText] " + url + " TimeOut");
                        result(null);
                        yield break;
                    }

                    yield return null;
                }

                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        result(www.text);
                    }
                    catch (Exception e)
                    {
                        UILog.Log("[DoDownloadText]: " + e.Message, false);
                        result(null);
                    }
                }
                else
                {
                    result(null);
                }
            }
        }
        else
        {
            result(null);
        }
    }

    /// <summary>
    /// As in DoDownloadText, failures give null. An empty body also gives null, because JSON
    /// parsing runs only on non-empty text.
    /// </summary>
    public static IEnumerator DoDownloadJson<T>(Action<T> result, string url, float timeOut = 5f) where T : class
    {
        float elapsedTime = 0;

        if (IsConnected && !string.IsNullOrEmpty(url))
        {
            using (var www = new WWW(url))
            {
                while (!www.isDone)
                {
                    elapsedTime += Time.deltaTime;
                    if (elapsedTime >= timeOut)
                    {
                        UILog.LogError("[DoDownloadJson] " + url + " TimeOut");
                        result(null);
                        yield break;
                    }

                    yield return null;
                }

                if (www.isDone && string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                {
                    try
                    {
                        result(JsonUtility.FromJson<T>(www.text));
                    }
                    catch (Exception e)
                    {
                        UILog.LogError("[DoDownloadJson]: " + e.Message);
                        result(null);
                    }
                }
                else
                {
                    // The callback runs before the error is logged, so the log line comes after
                    // any work the callback does.
                    result(null);
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        UILog.LogError("[DoDownloadJson]: " + www.error);
                    }
                }
            }
        }
        else
        {
            result(null);
        }
    }

    //Load file
    public static void LoadFile<T>(Action<int, T> result, string path, bool deleteIfError = false, float timeOut = 5f) where T : class
    {
        if (instance)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                instance.StartCoroutine(DoLoadFile(result, path, deleteIfError, timeOut));
            });
        }
        else
        {
            Debug.LogError("[WWWHelper] is NULL");
            if (result != null)
            {
                result(407, null);
            }
        }
    }

    public static IEnumerator DoLoadFile<T>(Action<int, T> result, string path, bool deleteIfError = false, float timeOut = 5f) where T : class
    {
        Debug.Log("[DoLoadFile] " + path + "\n" + File.Exists(path));

        float elapsedTime = 0;
        float lastProcess = 0;

        if (File.Exists(path))
        {
            using (var localWWW = new WWW("file://" + path))
            {
                while (!localWWW.isDone || localWWW.progress < 1f)
                {
                    if (lastProcess == localWWW.progress)
                    {
                        elapsedTime += Time.deltaTime;
                    }
                    else
                    {
                        elapsedTime = 0;
                        lastProcess = localWWW.progress;
                        if (OnProcessChanged != null)
                        {
                            OnProcessChanged(Status.Opening, lastProcess);
                        }
                    }

                    if (elapsedTime >= timeOut)
                    {
                        UILog.LogError("[DoLoadFile] " + path + " TimeOut");
                        result(402, null);
                        yield break;
                    }
                    yield return null;
                }

                // Any read error gives 407 and never deletes the file, even when deleteIfError is
                // set.
                if (!string.IsNullOrEmpty(localWWW.error))
                {
                    UILog.LogError("[DoLoadFile] " + path + " " + localWWW.error);
                    result(407, null);
                    yield break;
                }
                else
                {
                    // Only AudioClip, byte[] and string are handled. Any other T, or empty content,
                    // gets 407; deleteIfError also deletes the file for empty content.
                    if (typeof(T) == typeof(AudioClip))
                    {
                        // A clip whose length is not above zero counts as empty content.
                        AudioClip clip = localWWW.GetAudioClip(false, false);
                        if (clip.length > 0)
                        {
                            result(1, clip as T);
                            AnalyticsHelper.LoadContentDone("AudioClip");
                        }
                        else
                        {
                            if (deleteIfError)
                            {
                                AnalyticsHelper.LoadContentError("OpenFile");
                                UILog.LogError("[DoLoadFile] Error Delete " + path + " ");
                                File.Delete(path);
                            }
                            result(407, null);
                        }
                    }
                    else if (typeof(T) == typeof(byte[]))
                    {
                        byte[] bytes = localWWW.bytes;
                        if (bytes.Length > 0)
                        {
                            // Analytics records a successful byte[] load under the "Midi" label
                            // whatever the file holds.
                            AnalyticsHelper.LoadContentDone("Midi");
                            result(1, bytes as T);
                        }
                        else
                        {
                            if (deleteIfError)
                            {
                                AnalyticsHelper.LoadContentError("OpenFile");
                                UILog.LogError("[DoLoadFile] Error Delete " + path + " ");
                                File.Delete(path);
                            }
                            result(407, null);
                        }
                    }
                    else if (typeof(T) == typeof(string))
                    {
                        string text = localWWW.text;
                        if (!string.IsNullOrEmpty(text))
                        {
                            result(1, text as T);
                        }
                        else
                        {
                            // The string branch deletes an empty file without sending an analytics
                            // error, unlike the other two branches.
                            if (deleteIfError)
                            {
                                UILog.LogError("[DoLoadFile] Error Delete " + path + " ");
                                File.Delete(path);
                            }
                            result(407, null);
                        }
                    }
                    else
                    {
                        result(407, null);
                    }

                    // This dispose runs only in debug mode; otherwise the using block disposes the
                    // request as it exits.
                    if (UILog.isDebugMode)
                        localWWW.Dispose();
                }
            }
        }
        else
        {
            AnalyticsHelper.LoadContentError("Not Found");
            UILog.LogError("[DoLoadFile] NotFound " + path);
            result(404, null);
        }
    }

    // Load File From Resources
    public static IEnumerator DoLoadResourceAsync<T>(Action<int, T> result, string fileName) where T : class
    {
        ResourceRequest request = null;
        // byte[] requests load a TextAsset and get its bytes.
        if (typeof(T) == typeof(TextAsset) || typeof(T) == typeof(byte[]))
        {
            request = Resources.LoadAsync<TextAsset>(fileName);
        }
        else if (typeof(T) == typeof(AudioClip))
        {
            request = Resources.LoadAsync<AudioClip>(fileName);
        }
        // wait request
        while (request != null && !request.isDone)
        {
            yield return null;
        }
        // Check
        if (request != null && request.isDone && request.asset != null)
        {
            // For byte[], the loaded TextAsset's bytes are returned. Every other supported T
            // receives the asset itself, cast with as.
            result(1, typeof(T) == typeof(byte[]) ? ((TextAsset)request.asset).bytes as T : request.asset as T);
            yield break;
        }
        UILog.LogError("[DoLoadResourceAsync] " + fileName + " NOT found");
        result(404, null);
    }

    /// <summary>
    /// Synchronous version of DoLoadResourceAsync: the load happens before the first yield, and the
    /// same type rules apply.
    /// </summary>
    public static IEnumerator DoLoadResource<T>(Action<int, T> result, string fileName) where T : class
    {
        object asset = null;
        if (typeof(T) == typeof(TextAsset) || typeof(T) == typeof(byte[]))
        {
            asset = Resources.Load<TextAsset>(fileName);
        }
        else if (typeof(T) == typeof(AudioClip))
        {
            asset = Resources.Load<AudioClip>(fileName);
        }
        // Check
        if (asset != null)
        {
            UILog.Log("[DoLoadResource] " + fileName + " Success", false);
            result(1, typeof(T) == typeof(byte[]) ? ((TextAsset)asset).bytes as T : asset as T);
            yield break;
        }
        UILog.LogError("[DoLoadResource] " + fileName + " NOT fount");
        result(404, null);
    }

    /// <summary>
    /// Uses the same persistentDataPath-relative path as DoGetContent, so deleting a file forces
    /// the next GetContent with that name to download again.
    /// </summary>
    public static void Delete(string fileName)
    {
        string path = Application.persistentDataPath + "/" + fileName;
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Reports whether a file with this name is cached, using the same path as DoGetContent.
    /// </summary>
    public static bool IsExit(string fileName)
    {
        string path = Application.persistentDataPath + "/" + fileName;
        return File.Exists(path);
    }

    /// <summary>
    /// Only carrier data or a local network counts as connected. Each read also sets
    /// instance.network and instance.status, so it needs a live instance and has these side effects
    /// on every call.
    /// </summary>
    public static bool IsConnected
    {
        get
        {

            instance.network = Application.internetReachability;
            instance.status = Status.Connecting;
            switch (instance.network)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    instance.status = Status.Success;
                    isConnected = true;
                    break;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    instance.status = Status.Success;
                    isConnected = true;
                    break;
                default:
                    isConnected = false;
                    instance.status = Status.NoInternet;
                    break;
            }

            return isConnected;
        }
    }

    /// <summary>
    /// Reads network as stored by the last IsConnected call, so call IsConnected first for a
    /// current answer.
    /// </summary>
    public static string GetNetworkType()
    {
        if (instance.network == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            instance.networkType = "3G";
        }
        else if (instance.network == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            instance.networkType = "Wifi";
        }
        else
        {
            instance.networkType = "Unknow";
        }

        return instance.networkType;
    }

    static string HideUrl(string url)
    {
        var result = string.Empty;
        var strings = url.Split('/');
        if (strings != null && strings.Length >= 3)
        {
            result = strings[strings.Length - 3] + "/" + strings[strings.Length - 2] + "/" + strings[strings.Length - 1];
        }
        return result;
    }
}
