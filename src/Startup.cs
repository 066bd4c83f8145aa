/*
 * At game start, instantiates the Managers resource and keeps it alive across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Startup
{
    [RuntimeInitializeOnLoadMethod]
    static void CreateSingletons()
    {
        UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Resources.Load("Managers")));
    }
}
