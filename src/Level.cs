/*
 * On wake, additively loads the "Game" scene into the current one.
 */
using UnityEngine;

class Level : SingletonBehaviour<Level>
{
    private void Awake()
    {
        Application.LoadLevelAdditive("Game");
    }
}
