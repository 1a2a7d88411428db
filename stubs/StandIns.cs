// Shared by the SDK stand-ins in this folder: their settings (environment variables), answers on a
// later frame from an object of their own that is updated every frame, as the SDKs do, and the
// reset of their state when the host starts over.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class StandIns
    {
        internal static string Setting(string name, string fallback) =>
            Environment.GetEnvironmentVariable(name) is string value && value != "" ? value : fallback;

        internal static void Reset()
        {
            PlayFab.PlayFabClientAPI.Reset();
            Facebook.Unity.FB.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            Purchasing.IAPButton.PayForTest(false);
            Social.Active = null;
        }
    }

    internal class SdkCallbacks : MonoBehaviour
    {
        static SdkCallbacks runner;
        readonly Queue<(int frame, Action answer)> queue = new Queue<(int, Action)>();

        internal static void Post(Action answer)
        {
            if (runner == null)
            {
                var go = new GameObject("SDK callbacks");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<SdkCallbacks>();
            }
            runner.queue.Enqueue((Engine.frameCount, answer));
        }

        void Update()
        {
            while (queue.Count > 0 && queue.Peek().frame < Engine.frameCount)
            {
                try { queue.Dequeue().answer(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
