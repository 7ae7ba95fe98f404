/*
 * Holds the chosen gameplay mode in a static field that outlives scene loads.
 */
using UnityEngine;


public static class GameOptions
{
    public static GameplayType TypeOfGameplay = default(GameplayType);
}
