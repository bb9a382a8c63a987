// The host's part of a run: the Unity player (here the UnityEngine stand-in) loads a scene holding the
// launcher and runs frames until the module quits the application, or for at most ten seconds.
using System;
using UnityEngine;

new GameObject("Lancher").AddComponent<AIStudentLancher>();
ClientApp.Singleton.ExecuteHotFixFunction("SharedLibary.ClientApp", "Greet", new object[] { "the host" });
int frames = PlayerLoop.Run(600);
Console.WriteLine("Host: player loop ended after " + frames + " frames");
