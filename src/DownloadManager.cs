/*
 * Downloads a file (the update package) on a worker thread and writes it to the given path,
 * reporting progress (0..1, against the server's length, else BundleInfo.Length) and completion
 * on the main thread. When GAME_SERVER_URL is set, the request goes to that base URL with the
 * URL's own path and query, as every web request of the game does.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using UnityEngine;

public class DownloadManager
{
    public class BundleInfo
    {
        public string Url;
        public string Path;
        public long Length;
    }

    private static readonly HttpClient _client = new HttpClient();

    public static DownloadManager Instance { get; } = new DownloadManager();

    public void DownloadFileUseThread(BundleInfo info, Action<float> progress, Action done)
    {
        new Thread(() => Download(info, progress, done)) { IsBackground = true }.Start();
    }

    private static void Download(BundleInfo info, Action<float> progress, Action done)
    {
        try
        {
            using (HttpResponseMessage response = _client.Send(new HttpRequestMessage(HttpMethod.Get, ServerUrl(info.Url)), HttpCompletionOption.ResponseHeadersRead))
            {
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
                        float value = total > 0 ? Math.Min(1f, (float)read / total) : 0;
                        EngineHost.Post(() => progress?.Invoke(value));
                    }
                }
            }
            EngineHost.Post(() => done?.Invoke());
        }
        catch (Exception e)
        {
            EngineHost.Post(() => LogUtils.LogError("下载失败：" + info.Url + ", " + e.Message));
        }
    }

    private static string ServerUrl(string url)
    {
        string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        return string.IsNullOrEmpty(server) ? url : server.TrimEnd('/') + new Uri(url).PathAndQuery;
    }
}
