/// <summary>
/// Indexes of SoundManager's sound list.
/// </summary>
public enum Sound
{
    normalUpgrade = 17,
    UnlockSpriteSuccess = 21
}
