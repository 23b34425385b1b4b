using System;
using UnityEngine;

// Plays the game from typed commands: it starts on the menu and reads commands until the input ends or the game quits.
Scenes.Register();
Host.Start();
Host.Run(Console.In, Console.Out);
