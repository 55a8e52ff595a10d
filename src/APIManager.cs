/*
 * Fetches an address with HTTP GET on a worker task while a coroutine checks it once per frame,
 * then reports the body bytes or an error message. DownloadFile builds on this: it writes the body
 * to a path, creating the folder first, and hands back that path. One HttpClient is shared by
 * every request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class APIManager : Singleton<APIManager>
{
    private static readonly HttpClient Client = new HttpClient();

    public void GetRequest(string url, Dictionary<string, string> headers, Action<byte[]> onSuccess, Action<string> onError)
    {
        StartCoroutine(SendRequest(url, headers, onSuccess, onError));
    }

    public void DownloadFile(string url, string path, Action<string> onSuccess, Action<string> onError, IItem caller)
    {
        GetRequest(url, null, data =>
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            onSuccess?.Invoke(path);
        }, onError);
    }

    private IEnumerator SendRequest(string url, Dictionary<string, string> headers, Action<byte[]> onSuccess, Action<string> onError)
    {
        var task = Task.Run(async () =>
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                request.Headers.Add(header.Key, header.Value);
            }
            var response = await Client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        });
        // Polling until the task ends means the success and error callbacks run from the coroutine
        // in the frame loop, not on the worker thread.
        while (!task.IsCompleted)
        {
            yield return null;
        }
        if (task.IsCompletedSuccessfully)
        {
            onSuccess?.Invoke(task.Result);
        }
        else
        {
            // Task.Run wraps a failure in an AggregateException. Its inner exception carries the
            // network or HTTP error, such as the one EnsureSuccessStatusCode raises for a
            // non-success status.
            onError?.Invoke(task.Exception.InnerException.Message);
        }
    }
}
