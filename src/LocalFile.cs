/// <summary>
/// A file name paired with the folder it sits in.
/// </summary>
public class LocalFile
{
    public string name;
    public string folder;

    public LocalFile(string name, string folder)
    {
        this.name = name;
        this.folder = folder;
    }
}
