/*
 * Serializable description of an unlockable item; the constructor sets no texture, so it stays
 * null until assigned.
 */
using UnityEngine;

[System.Serializable]
public class ItemUnlock
{
    public ItemID  mItemID;
    public string  mItemName;
    public string  mItemDesc;
    public Texture mItemTexture;

    public ItemUnlock ( ItemID id, string name, string desc )
    {
        mItemID   = id;
        mItemName = name;
        mItemDesc = desc;
    }
}
