/// <summary>
/// None is the default, so the first ChangeState(Start) is a change and the HUD hears of it.
/// </summary>
public enum GameState
{
    None,
    Start,
    Flight,
    Crashed,
}
