/// <summary>
/// Plain data holder for a titled text entry.
/// </summary>
public class GuShi
{
    public string Title;
    public string myContent;

    public GuShi()
    {
    }
}
