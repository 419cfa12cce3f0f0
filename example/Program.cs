// The player: loads the scene and plays it with commands read from standard input, one a line.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        var scene = GameScene.Load();
        Console.WriteLine($"Edit mode: the nest has {scene.nest.childCount} sticks, the pumpkin is split into {scene.pumpkin.childCount} pieces.");
        Console.WriteLine(GameScene.Commands);
        var eagle = scene.eagle.GetComponent<Eagle>();
        bool quit = false;
        // Application.Quit raises quitting, which ends the loop before the next line is read.
        Application.quitting += () => quit = true;
        string line;
        // The loop also ends when input ends, since ReadLine then returns null.
        while (!quit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // The invariant culture makes "wait 1.5" parse whatever the system locale, while "wait
            // x" falls through to the command list.
            if (line.StartsWith("wait ") && float.TryParse(line.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                GameScene.Wait(seconds);
            else if (line == "press space") GameScene.PressSpace();
            else if (line == "click play") GameScene.Click(eagle.GoToObserver);
            else if (line == "click quit") GameScene.Click(eagle.QuitGame);
            else if (line == "click who") GameScene.Click(eagle.WhoIsPrometheusClicked);
            else
            {
                Console.WriteLine(GameScene.Commands);
                // Skips Status, so an unknown line prints only the command list.
                continue;
            }
            Console.WriteLine(scene.Status());
        }
    }
}
