/*
 * Two URL strings, set by exact field name from JSON keys.
 */
using System;

[Serializable]
public class MarkerFiles
{
    public string markerXmlURL;
    public string markerDatURL;
}
