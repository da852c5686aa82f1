/// <summary>
/// Serializable volume settings for music and effects, both starting at full volume 1.
/// </summary>
[System.Serializable]
public class GameOptions
{
    public float mMusicVolume = 1f;
    public float mSfXVolume = 1f;
}
