// Stand-in for the Unity components that only record what they are told, so that it can be read
// back: Animator, audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio.AudioMixer),
// Renderer and Material, UnityEngine.UI, TextMeshPro (TMPro), Cinemachine, UnityEngine.Events,
// UnityEngine.Networking (file and loopback URLs are read for real, any other host answers a
// network error) and Social (hands each call to the active platform).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public readonly byte[] data;
        public Texture2D(byte[] data) => this.data = data;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Vector2 mainTextureOffset;
        public Material() { }
        public Material(Material source) => colors = new Dictionary<string, Color>(source.colors);
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
    }

    public class Renderer : Component
    {
        Material instance;
        public Material sharedMaterial;

        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material => instance ?? (instance = sharedMaterial = new Material(sharedMaterial ?? new Material()));
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component { }

    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call set up in the scene (target object and method name): Instantiate points it at the copy.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public class UnityEvent
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        /// <summary>What the editor's wiring of a button to a script's method keeps.</summary>
        public void AddPersistentListener(UnityAction call) =>
            persistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name });

        public void Invoke()
        {
            foreach (var call in persistentCalls.ToArray())
                if (call.target != null) Engine.Call((Component)call.target, call.methodName);
            foreach (var listener in listeners.ToArray()) listener();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (var listener in listeners.ToArray()) listener(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp(value, 0, 1); }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        float current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => current;
            set { if (current != value) { current = value; onValueChanged.Invoke(value); } }
        }
    }

    public class ScrollRect : EventSystems.UIBehaviour { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    public struct LensSettings
    {
        public float Dutch;
    }

    public class CinemachineVirtualCamera : UnityEngine.MonoBehaviour
    {
        public int Priority = 10;
        public LensSettings m_Lens;
        public T GetCinemachineComponent<T>() => GetComponentInChildren<T>();
    }

    public class CinemachineBasicMultiChannelPerlin : UnityEngine.MonoBehaviour
    {
        public float m_AmplitudeGain, m_FrequencyGain;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture => data == null ? null : new Texture2D(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public string url;
        public DownloadHandler downloadHandler;
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        /// <summary>Answered at once: the game runs faster than real time, so nothing is left pending.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var uri = Uri.TryCreate(url, UriKind.Absolute, out var u) ? u : null;
            if (uri != null && uri.IsFile && File.Exists(uri.LocalPath)) downloadHandler.data = File.ReadAllBytes(uri.LocalPath);
            else if (uri != null && uri.IsFile) Fail(false, "HTTP/1.1 404 Not Found");
            else if (uri != null && uri.IsLoopback)
            {
                try
                {
                    using var client = new HttpClient();
                    var response = client.GetAsync(uri).GetAwaiter().GetResult();
                    if (response.IsSuccessStatusCode) downloadHandler.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    else Fail(false, "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase);
                }
                catch (HttpRequestException e) { Fail(true, e.Message); }
            }
            else Fail(true, "Cannot resolve destination host");
            return new UnityWebRequestAsyncOperation { done = true };
        }

        /// <summary>Nothing native to release here.</summary>
        public void Dispose() { }

        void Fail(bool network, string message)
        {
            isNetworkError = network;
            isHttpError = !network;
            error = message;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerTexture() };
    }
}
