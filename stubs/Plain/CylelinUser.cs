// Stands in for the DoubleDip account library: CylelinUser is only instantiated, the namespace only imported.
public class CylelinUser
{
    static CylelinUser instance;

    public static CylelinUser Instance()
    {
        if (instance == null)
            instance = new CylelinUser();
        return instance;
    }
}

namespace DoubleDip
{
    // A namespace of another assembly is only seen through a type in it.
    class NamespaceMarker { }
}
