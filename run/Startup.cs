// Does Unity's part at start: registers the Logo and Game scenes and loads Logo until the loading screen is up.
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Startup
{
    public static void Boot()
    {
        string sceneDir = Path.Combine(System.AppContext.BaseDirectory, "scene");
        GameObject Layout(string name) => Engine.LoadLayout(Path.Combine(sceneDir, name + ".prefab"));

        Engine.RegisterScene("Logo", () => new GameObject("Logo").AddComponent<Logo>());
        Engine.RegisterScene("Game", () =>
        {
            // Roots first, so Main.Awake finds them by tag.
            Layout("GameScene");
            Layout("Audio");
            Layout("Environment");
            Layout("Camera");
            Layout("UIRoot");
            new GameObject("Main").AddComponent<Main>();
        });

        SceneManager.LoadScene("Logo");

        // Frames until the Game scene is up, and one more so the loading screen shows.
        for (int i = 0; i < 10 && Engine.Find("Main") == null; i++) Engine.Step();
        Engine.Step();
    }
}
