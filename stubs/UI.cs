// Stand-in for Unity's UI (UnityEngine.UI), TextMesh Pro (TMPro) and scene loading
// (UnityEngine.SceneManagement): the members that src/ calls.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            event Action listeners;
            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke();
        }
    }
}

namespace TMPro
{
    public class TextMeshPro : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>A load takes effect at the start of the next frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.loading = sceneName;
        public static void LoadSceneAsync(string sceneName) => Engine.loading = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
