// Plays Unity's part: builds one level, lets the islands' start delays pass, drags the free seed to the
// point given (x y; 3 0 when none is given), runs on for three seconds and prints the outcome.
using System;
using System.Globalization;
using StandIn;
using UnityEngine;

Vector2 drop = args.Length >= 2
    ? new Vector2(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture))
    : new Vector2(3, 0);
Level level = Level.Build();
Host.Run(2.5f);
Level.Drag(level.freeSeed, drop);
Host.Run(3f);

Console.WriteLine("Free seed dropped at " + drop + ": " + level.freeSeed.CurrentState + ", " + level.freeSeed.edges.Count + " link(s)");
foreach (Island island in new[] { level.startIsland, level.finalIsland }) {
    Console.WriteLine(island.name + ": " + (island.IsAlive ? "alive" : "not alive"));
}
Console.WriteLine("Island count: " + level.graphHandler.islandCount + " of " + UnityEngine.Object.FindObjectsOfType<Island>().Length);
Console.WriteLine("End screen shown: " + level.endPanel.activeSelf);
