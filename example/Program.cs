// The host's part: builds the scene the command names, runs its frames and prints what the screen shows.
using UnityEngine;

switch (args.FirstOrDefault())
{
    case "table":
        Scenes.Table();
        // Frame 0 runs Awake and Start, so the first print already shows the dealt table.
        Engine.Frame(0);
        Console.WriteLine(Scenes.Show());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            if (line.Trim().Length == 0) continue;
            try
            {
                // A bad number, a missing argument or a slot past 27 throws; the handler prints
                // the message and reads on.
                Console.WriteLine("> " + line.Trim() + (Scenes.Do(line) is string problem ? ": " + problem : ""));
            }
            catch (Exception e) when (e is ArgumentException or FormatException or IndexOutOfRangeException)
            {
                Console.WriteLine("> " + line.Trim() + ": " + e.Message);
            }
            Console.WriteLine(Scenes.Show());
        }
        break;
    case "coins":
        CoinSlider slider = Scenes.Coins();
        var made = new HashSet<Transform>();
        // One frame is 0.01 s, so "coins 2.5" runs 250 frames.
        for (int frame = 1; frame <= 100 * float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture); frame++)
        {
            Engine.Frame(0.01f);
            // A destroyed coin leaves the slider, so this set keeps every coin for the counts.
            made.UnionWith(slider.transform.Cast<Transform>());
            if (frame % 50 == 0)
            {
                Console.WriteLine($"{frame / 100f:0.0} s: {slider.transform.childCount} coins on screen, {made.Count} made, {made.Count(c => !c.gameObject)} destroyed");
            }
        }
        break;
    case "simulate":
        Console.WriteLine(Scenes.Simulation(int.Parse(args[1])).message.text.Trim());
        break;
    default:
        Console.WriteLine("usage: table | simulate N | coins S");
        return 1;
}
return 0;
