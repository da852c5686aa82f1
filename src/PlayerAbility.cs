/// <summary>
/// Holds one ability's display name, description and sprite name, the ItemID it belongs to, and the
/// ItemID of the ability it replaces, all set by the constructor.
/// </summary>
[System.Serializable]
public class PlayerAbility
{
    public string Name;
    public string Description;
    public string SpriteName;
    public ItemID Item;
    public ItemID ReplaceItem;

    public PlayerAbility ( string name, string description, string spriteName, ItemID item, ItemID replaceItem )
    {
        Name        = name;
        Description = description;
        SpriteName  = spriteName;
        Item        = item;
        ReplaceItem = replaceItem;
    }
}
