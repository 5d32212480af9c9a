// The host's part: builds the scene the command names, runs its frames and prints what the screen shows.
using UnityEngine;

switch (args.FirstOrDefault())
{
    case "simulate":
        Console.WriteLine(Scenes.Simulation(int.Parse(args[1])).message.text.Trim());
        break;
    default:
        Console.WriteLine("usage: table | simulate N | coins S");
        return 1;
}
return 0;
