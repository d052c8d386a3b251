/// <summary>
/// Indexes of SoundManager's sound list used by the knife panel.
/// </summary>
public enum MusicSounds
{
    Button = 17
}
