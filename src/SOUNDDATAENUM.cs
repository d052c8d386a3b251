/// <summary>
/// Indexes of SoundManager's sound list used by GameManager.
/// </summary>
public enum SOUNDDATAENUM
{
    丢粮食 = 6,
    解锁农作物 = 21
}
