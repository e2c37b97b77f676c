// Stand-in for Unity's engine: values, platform facts, the console, downloads, textures, the audio
// mixer and the Android device. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 operator *(Vector2 v, float f) { return new Vector2(v.x * f, v.y * f); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        // As in Unity, positions closer than 1e-5 are equal.
        public static bool operator ==(Vector3 a, Vector3 b) { return (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z) < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public static class Screen
    {
        /// <summary>
        /// A plain field that tests may set, fixed at 1280 by 720 here, unlike Unity, where
        /// Screen.width and height are read-only and come from the display.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer }
    public enum SystemLanguage { English, French }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class Application
    {
        public static string persistentDataPath = ".";
        /// <summary>
        /// A settable field that defaults to WindowsPlayer, the first value of the enum, unlike
        /// Unity, where Application.platform is read-only and reports the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform;
        public static SystemLanguage systemLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr" ? SystemLanguage.French : SystemLanguage.English;
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public class WaitForSeconds
    {
        internal readonly float end;
        public WaitForSeconds(float seconds) { end = Engine.Time + seconds; }
    }

    // Fields posted as a form.
    public class WWWForm
    {
        internal readonly NameValueCollection fields = new NameValueCollection();
        public void AddField(string fieldName, string value) { fields.Add(fieldName, value); }
    }

    // Fetches the URL in the background, or posts the form to it; a coroutine that yields it goes on once it is done.
    public class WWW
    {
        byte[] data = new byte[0];
        string err;
        volatile bool done;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try { data = form == null ? new WebClient().DownloadData(url) : new WebClient().UploadValues(url, form.fields); }
                catch (Exception e) { err = e.Message; }
                done = true;
            });
        }

        public bool isDone { get { return done; } }
        public string error { get { return err; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(data); }
    }

    public enum TextureFormat { ARGB32 }

    // Keeps the PNG it loads; its size is read from the PNG's header.
    public class Texture2D : Object
    {
        byte[] png = new byte[0];
        public int width, height;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted and nothing is decoded: the bytes are kept, and the width
            // and height are read as big-endian numbers from the PNG header. Unity also loads JPG.
            if (data.Length < 24 || Encoding.ASCII.GetString(data, 1, 3) != "PNG") return false;
            png = data;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }

        /// <summary>
        /// Gives back the loaded bytes as they came in, or an empty array if nothing was loaded,
        /// unlike Unity, which encodes the texture's pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return png; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// The rect and pivot are ignored here, while Unity uses both to cut and place the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }

    // The Android device: each object stands for what was asked, and each call is printed.
    public class AndroidJavaObject : IDisposable
    {
        readonly string description;

        public AndroidJavaObject(string className, params object[] args) { description = className; }

        public override string ToString() { return description; }

        public void Call(string methodName, params object[] args) { Call<AndroidJavaObject>(methodName, args); }

        /// <summary>
        /// No Java runs: the call is printed, and the result is either a new object named after the
        /// call or default(T). Unity invokes the Java method through JNI.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            string call = description + "." + methodName + "(" + string.Join(", ", args) + ")";
            Debug.Log("Android: " + call);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(call) : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(description + "." + fieldName) : default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true is always returned, unlike Unity, which returns false for a
        /// parameter the mixer does not expose; GetFloat is false until that name is set.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
}
