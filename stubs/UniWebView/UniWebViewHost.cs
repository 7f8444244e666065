// Host side of the UniWebView stand-in: what the person does on the page (example and tests only).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public static class UniWebViewHost
{
    private static readonly List<string> sQueue = new List<string>();

    /// <summary>Whether the web view is shown on the screen.</summary>
    public static bool IsShown(UniWebView webView)
    {
        return webView.shown;
    }

    /// <summary>
    /// A uniwebview://path?k=v line goes to OnReceivedMessage of every live UniWebView; any other line is a JSON
    /// action object (or array of them) that the page queues. False for a line that is neither.
    /// </summary>
    public static bool Input(string line)
    {
        if (line.StartsWith("uniwebview://"))
        {
            UniWebViewMessage message = new UniWebViewMessage(line);
            foreach (UniWebView webView in Object.FindObjectsOfType<UniWebView>())
            {
                webView.ReceiveMessage(message);
            }
            return true;
        }
        try
        {
            using (JsonDocument document = JsonDocument.Parse(line))
            {
                JsonElement root = document.RootElement;
                if (root.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement action in root.EnumerateArray())
                    {
                        sQueue.Add(action.GetRawText());
                    }
                }
                else if (root.ValueKind == JsonValueKind.Object)
                {
                    sQueue.Add(root.GetRawText());
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    internal static string FetchQueue()
    {
        string queue = "[" + string.Join(",", sQueue) + "]";
        sQueue.Clear();
        return queue;
    }
}
