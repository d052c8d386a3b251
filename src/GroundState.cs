/// <summary>
/// 地块状态
/// </summary>
public enum GroundState
{
    Empty
}
