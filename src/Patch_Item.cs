/// <summary>
/// Holds one grid index that a patch task requires, plus its completion flag.
/// </summary>
public class Patch_Item  {
    public int posIndex;
    public bool bFinish;
}
