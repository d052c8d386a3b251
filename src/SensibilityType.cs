/// <summary>
/// 熟练度, five pips at most.
/// </summary>
public enum SensibilityType
{
    full = 5
}
