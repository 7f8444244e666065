// Stand-in for the UniWebView plug-in's UniWebViewMessage (a uniwebview://path?k=v message from the page) and UniWebViewEdgeInsets.
using System;
using System.Collections.Generic;

public struct UniWebViewMessage
{
    public UniWebViewMessage(string rawMessage) : this()
    {
        this.rawMessage = Uri.UnescapeDataString(rawMessage);
        args = new Dictionary<string, string>();
        int schemeEnd = rawMessage.IndexOf("://", StringComparison.Ordinal);
        if (schemeEnd < 0)
        {
            return;
        }
        scheme = rawMessage.Substring(0, schemeEnd);
        string[] split = rawMessage.Substring(schemeEnd + 3).Split('?');
        path = Uri.UnescapeDataString(split[0]).TrimEnd('/');
        if (split.Length < 2)
        {
            return;
        }
        foreach (string pair in split[1].Split('&'))
        {
            string[] elements = pair.Split('=');
            if (elements.Length > 1)
            {
                string key = Uri.UnescapeDataString(elements[0]);
                string value = Uri.UnescapeDataString(elements[1]);
                args[key] = args.ContainsKey(key) ? args[key] + "," + value : value;
            }
        }
    }

    public string rawMessage { get; private set; }

    public string scheme { get; private set; }

    public string path { get; private set; }

    public Dictionary<string, string> args { get; private set; }
}

public class UniWebViewEdgeInsets
{
    /// <summary>
    /// The four insets are dropped here, where the plug-in's class keeps them as top, left, bottom
    /// and right.
    /// </summary>
    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
    }
}
