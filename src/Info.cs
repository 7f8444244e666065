using System;

/// <summary>
/// The "info" part of a product's json
/// </summary>
[Serializable]
public class Info : IDisposable
{
    public string name;
    public string brand;

    public void Dispose()
    {
        name = null;
        brand = null;
    }
}
