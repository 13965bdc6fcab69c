// Stand-in for the engine (UnityEngine.UI and UnityEngine.Assertions): not the real engine; only what this game's code calls.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) throw new System.Exception("Assertion failed" + (message != null ? ": " + message : ""));
        }
    }
}
