/// <summary>
/// Indexes of SoundManager's sound list used by the challenge scene.
/// </summary>
public enum ESoundType
{
    lose = 14,
    clickbtn3 = 15,
    successcoins = 11,
    clickbtn = 17
}
