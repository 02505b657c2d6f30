// Stand-in for the Unity engine's SceneManagement: build scenes made by code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode
{
    Single
}

public struct Scene
{
    public int buildIndex;
    public string name;
}

public static class SceneManager
{
    static readonly List<(string name, Action build)> scenes = new();
    static int active = -1, pending = -1;

    // Stand-in only: the start registers the build scenes in order.
    public static void AddToBuild(string name, Action build) => scenes.Add((name, build));

    public static Scene GetActiveScene() => new() { buildIndex = active, name = scenes[active].name };

    // Like the engine, the load completes at the end of the frame.
    public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
    public static void LoadScene(string sceneName) => pending = IndexOf(sceneName);

    internal static int IndexOf(string name) => scenes.FindIndex(s => s.name == name);

    internal static void Load(int index)
    {
        GameObject.roots.Where(g => !g.kept).ToList().ForEach(g => g.DestroyNow());
        active = index;
        scenes[index].build();
    }

    internal static void EndFrame()
    {
        (int index, pending) = (pending, -1);
        if (index >= 0)
        {
            Load(index);
        }
    }

    internal static void Reset()
    {
        scenes.Clear();
        active = pending = -1;
    }
}
