using System;
using System.Globalization;
using UniRx;
using UnityEngine;

/// <summary>
/// The host: builds the scene and runs its frames as Unity would, reading one event a line from
/// standard input (click NAME, drag DX DY, release, wait SECONDS). It prints each state change and,
/// after each line, the texts on screen.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var scene = GameScene.Build();
        foreach (var (name, state) in GameScene.States())
        {
            state.OnStart.Subscribe(_ => Console.WriteLine("state: " + name));
        }

        Host.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Execute(scene, line) ? scene.ScreenTexts() : "unknown: " + line);
        }
    }

    /// <summary>
    /// Runs one host event; false when the line is not one.
    /// </summary>
    public static bool Execute(GameScene scene, string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var center = new Vector3(Screen.width / 2f, Screen.height / 2f);
        switch (words.Length > 0 ? words[0] : "")
        {
            case "click" when words.Length == 2:
                if (!scene.Click(words[1]))
                {
                    Console.WriteLine("no button " + words[1]);
                }

                Host.Step();
                return true;
            case "drag" when words.Length == 3:
                if (!Input.GetMouseButton(0))
                {
                    Input.mousePosition = center;
                    Input.SetMouseButton(true);
                    Host.Step();
                }

                Input.mousePosition = center + new Vector3(Number(words[1]), Number(words[2]));
                Host.Step();
                return true;
            case "release":
                Input.SetMouseButton(false);
                Host.Step();
                return true;
            case "wait" when words.Length == 2:
                Host.Run(Number(words[1]));
                return true;
            default:
                return false;
        }
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
}
