/// <summary>
/// The product's json has been read
/// </summary>
public class ConfigEventArg : System.EventArgs
{
    public Ar arObject;
    public Info infoObject;

    public ConfigEventArg(Ar arObject, Info infoObject)
    {
        this.arObject = arObject;
        this.infoObject = infoObject;
    }
}
