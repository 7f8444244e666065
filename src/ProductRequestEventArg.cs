/// <summary>
/// A product asked for by the web view (or the trial markers), and the view to open it in
/// </summary>
public class ProductRequestEventArg : System.EventArgs
{
    public string name;
    public WebViewController.View view;

    public ProductRequestEventArg(string name, WebViewController.View view)
    {
        this.name = name;
        this.view = view;
    }
}
