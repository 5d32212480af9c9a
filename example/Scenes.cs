// Builds each scene's objects as Unity would load them from the scene files, which are not written here.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static Text NewText(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        return go.AddComponent<Text>();
    }

    /// <summary>The bot-only simulation: one frame, in which Start plays all the games.</summary>
    public static Simulation Simulation(int gameCount)
    {
        Engine.Clear();
        var simulation = new GameObject("Simulation").AddComponent<Simulation>();
        simulation.gameCount = gameCount;
        simulation.message = NewText("Message");
        Engine.Frame(0);
        return simulation;
    }
}
