// The start: the first scene's persistent objects, then frames in real time until Ctrl+C or
// Application.Quit (the engine stand-in then sends OnApplicationQuit, so the prefs are saved).
Host.SetUp();

// The first frame runs every Start; Main.Start gives a first run its default balances.
UnityEngine.PlayerLoop.Step(0f);
UnityEngine.Debug.Log("[Host]: Config has " + Game.config.levels.Length + " levels, locale " + DalrilinLocale.Languages[0].Count + " keys; coins " + Currency.Coins + ", gems " + Currency.Gems + ", energy " + Currency.Energy + ".");

UnityEngine.PlayerLoop.Run();
