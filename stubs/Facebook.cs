// Stand-in for the analytics SDK (Facebook.Unity): not the real SDK; only what this game's code calls.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    /// <summary>Initialises at once and counts app activations.</summary>
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static int Activations;

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Activations++;
            UnityEngine.Engine.Say("analytics activate");
        }

        public static void Reset() { IsInitialized = false; Activations = 0; }
    }
}
