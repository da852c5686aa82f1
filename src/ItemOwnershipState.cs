/// <summary>
/// Ownership states of an item; Included is the only one.
/// </summary>
public enum ItemOwnershipState
{
    Included
}
