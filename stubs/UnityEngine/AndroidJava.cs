// Stand-in for the Unity engine: AndroidJavaObject / AndroidJavaClass. They reach the phone-side stand-ins of the
// app's own Java plug-ins (com.wellevik.*, below; kept in the engine because AndroidJavaClass must reach them) and
// Unity's player class; any other Java class is absent from this phone and throws, as a missing class does.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        static readonly string[] Present =
        {
            "com.unity3d.player.UnityPlayer", "com.wellevik.WebViewHelper", "com.wellevik.plugins.NetworkIdentifier",
            "com.wellevik.apphelper.AppHelper", "com.wellevik.unityplugins.WhatsAppHelper",
        };

        readonly string javaClass;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (!Present.Contains(className)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            javaClass = className;
        }

        // an object the Java side hands back (the activity)
        AndroidJavaObject(string className, bool handedBack) { javaClass = className; }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => (ReturnType)Invoke(methodName, args);
        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => (ReturnType)Invoke(methodName, args);
        public FieldType Get<FieldType>(string fieldName) => (FieldType)Field(fieldName);
        public FieldType GetStatic<FieldType>(string fieldName) => (FieldType)Field(fieldName);
        public void Dispose() { }

        object Field(string name) => (javaClass, name) switch
        {
            ("com.unity3d.player.UnityPlayer", "currentActivity") => new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity", true),
            _ => throw new AndroidJavaException("java.lang.NoSuchFieldError: " + javaClass + "." + name),
        };

        object Invoke(string method, object[] args) => (javaClass, method) switch
        {
            ("com.wellevik.WebViewHelper", "Init") => WebViewHelper.Init((string)args[0], (string)args[1], (string)args[2], (string)args[3]),
            ("com.wellevik.plugins.NetworkIdentifier", "getIpAddress") => NetworkIdentifier.getIpAddress(),
            ("com.wellevik.apphelper.AppHelper", "OpenAppIfInstalled") => AppHelper.OpenAppIfInstalled((string)args[1], (string)args[2]),
            ("com.wellevik.unityplugins.WhatsAppHelper", "OpenWhatsApp") => WhatsAppHelper.OpenWhatsApp((string)args[1]),
            _ => throw new AndroidJavaException("java.lang.NoSuchMethodError: " + javaClass + "." + method),
        };
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // Phone side of com.wellevik.WebViewHelper: a web view that loads the URL (posting the data, if any), follows
    // the redirects, and once it reaches the redirect address sends RedirectDetected(url) to the named object.
    // Each address is fetched through WWW.HostMap; the addresses it compares and reports are the unmapped ones.
    static class WebViewHelper
    {
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true }) { Timeout = TimeSpan.FromSeconds(60) };
        static readonly ConcurrentQueue<Action> replies = new ConcurrentQueue<Action>();

        static WebViewHelper() => EngineHost.BeforeUpdate += () =>
        {
            while (replies.TryDequeue(out var reply)) { reply(); WWW.End(); }
        };

        internal static object Init(string gameObjectName, string url, string redirectUrl, string postData)
        {
            Console.Error.WriteLine("[WebView] " + url);
            WWW.Begin();
            System.Threading.Tasks.Task.Run(async () =>
            {
                string reached = null;
                try
                {
                    var address = new Uri(url);
                    bool post = !string.IsNullOrEmpty(postData);
                    for (int hop = 0; hop < 20 && reached == null; hop++)
                    {
                        if (!string.IsNullOrEmpty(redirectUrl) && address.AbsoluteUri.StartsWith(redirectUrl, StringComparison.OrdinalIgnoreCase))
                        {
                            reached = address.AbsoluteUri;
                            break;
                        }
                        var request = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, WWW.MapHost(address));
                        if (post) request.Content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
                        using var reply = await Http.SendAsync(request);
                        int status = (int)reply.StatusCode;
                        if (status < 300 || status >= 400 || reply.Headers.Location == null) break;   // a page: it stays on show
                        address = new Uri(address, reply.Headers.Location);
                        if (status != 307 && status != 308) post = false;
                    }
                }
                catch (Exception e) { Console.Error.WriteLine("[WebView] " + e.Message); }
                if (reached == null) { WWW.End(); return; }
                replies.Enqueue(() => GameObject.Find(gameObjectName)?.SendMessage("RedirectDetected", reached));
            });
            return null;
        }
    }

    // Phone side of com.wellevik.plugins.NetworkIdentifier: the phone's IPv4 address ("0.0.0.0" when it has none).
    static class NetworkIdentifier
    {
        internal static string getIpAddress() =>
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? "0.0.0.0";
    }

    // Phone side of com.wellevik.apphelper.AppHelper: no other app is installed here, so the given address is opened.
    static class AppHelper
    {
        internal static object OpenAppIfInstalled(string bundleId, string url)
        {
            Application.OpenURL(url);
            return null;
        }
    }

    // Phone side of com.wellevik.unityplugins.WhatsAppHelper: the message handed to WhatsApp is recorded.
    static class WhatsAppHelper
    {
        internal static object OpenWhatsApp(string message)
        {
            Console.Error.WriteLine("[WhatsApp] " + message);
            return null;
        }
    }
}
