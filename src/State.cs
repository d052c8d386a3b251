/// <summary>
/// 作物状态: Start 生长中, Finish 已成熟
/// </summary>
public enum State
{
    Start,
    Finish
}
