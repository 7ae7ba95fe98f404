/// <summary>
/// OpenFlight is the default and the one mode without a score.
/// </summary>
public enum GameplayType
{
    OpenFlight,
    Hoops,
    Landings,
}
