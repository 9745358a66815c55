/*
 * Downloads a file (the update package) on a worker thread and writes it to the given path,
 * reporting progress (0..1, against the server's length, else BundleInfo.Length) and completion
 * on the main thread, through the SynchronizationContext of the thread that started the download.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;

public class DownloadManager
{
    public class BundleInfo
    {
        public string Url;
        public string Path;
        /// <summary>
        /// Used for progress only when the response has no Content-Length.
        /// </summary>
        public long Length;
    }

    /// <summary>
    /// One client is shared by every download.
    /// </summary>
    private static readonly HttpClient _client = new HttpClient();

    public static DownloadManager Instance { get; } = new DownloadManager();

    public void DownloadFileUseThread(BundleInfo info, Action<float> progress, Action done)
    {
        // Captured on the calling thread; every progress, done and error callback is posted back
        // to it.
        SynchronizationContext main = SynchronizationContext.Current;
        new Thread(() => Download(info, progress, done, main)) { IsBackground = true }.Start();
    }

    private static void Download(BundleInfo info, Action<float> progress, Action done, SynchronizationContext main)
    {
        try
        {
            // Send blocks the worker thread, and ResponseHeadersRead lets the body be streamed
            // instead of buffered first.
            using (HttpResponseMessage response = _client.Send(new HttpRequestMessage(HttpMethod.Get, info.Url), HttpCompletionOption.ResponseHeadersRead))
            {
                // A failed status throws into the catch below, so done is not called.
                response.EnsureSuccessStatusCode();
                long total = response.Content.Headers.ContentLength ?? info.Length;
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(info.Path));
                using (Stream input = response.Content.ReadAsStream())
                using (FileStream output = File.Create(info.Path))
                {
                    byte[] buffer = new byte[81920];
                    long read = 0;
                    int count;
                    while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, count);
                        read += count;
                        // value is a new variable on each pass, so each posted callback reports
                        // its own fraction: 40960 of 81920 bytes gives 0.5, and a total of 0 gives
                        // 0.
                        float value = total > 0 ? Math.Min(1f, (float)read / total) : 0;
                        main.Post(_ => progress?.Invoke(value), null);
                    }
                }
            }
            // Posted only after the using blocks have closed the file.
            main.Post(_ => done?.Invoke(), null);
        }
        catch (Exception e)
        {
            main.Post(_ => LogUtils.LogError("下载失败：" + info.Url + ", " + e.Message), null);
        }
    }
}
