using System;
using System.Linq;

/// <summary>
/// The start: builds the scene, runs the first second of the game, then reads one command a line
/// and prints what changed on screen after each. GAME_SAVE_DIR names the save folder.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.Load(Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save");
        ScreenText screen = new ScreenText();
        Game.Run(1);
        Print(screen);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#"))
            {
                continue;
            }
            if (line == "quit")
            {
                break;
            }
            Console.WriteLine("> " + line);
            string error = Game.Execute(line);
            if (error != null)
            {
                Console.WriteLine("! " + error);
            }
            Print(screen);
        }
    }

    private static void Print(ScreenText screen)
    {
        foreach (string change in screen.Changes())
        {
            Console.WriteLine(change);
        }
    }
}
