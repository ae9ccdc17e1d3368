using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// Plays the engine's part: each component on its own GameObject, woken as a scene load wakes them.
static class Scene
{
    public static T Make<T>() where T : Component, new()
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    public static void Send(string message, params Component[] components)
    {
        foreach (Component component in components)
            component.gameObject.SendMessage(message);
    }
}
