/*
 * Four text fields, set by exact field name from JSON keys.
 */
using System;

[Serializable]
public class Labels
{
    public string scanmessage;
    public string markerfoundtext;
    public string minimodetext;
    public string socialSharing;
}
