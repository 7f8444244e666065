/*
 * Three URL strings, set by exact field name from JSON keys.
 */
using System;

[Serializable]
public class Images
{
    public string freezeNoImageSavedURL;
    public string introScreenURL;
    public string helpScreenURL;
}
