/// <summary>
/// Build indexes of the scenes.
/// </summary>
public enum ESceneType
{
    MainScene = 1
}
