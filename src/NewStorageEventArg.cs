/// <summary>
/// The textures of a material choice are cached: its swatch button can be used
/// </summary>
public class NewStorageEventArg : System.EventArgs
{
    public TextureStorage ts;

    public NewStorageEventArg(TextureStorage ts)
    {
        this.ts = ts;
    }
}
