using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using Xunit;

// The tests share the engine stand-in's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh device: no scene, no PlayerPrefs, the log captured. Load builds
/// the start's scene against a settings server on this machine.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();

    protected SceneTest()
    {
        Player.SetPrefsFolder(null);
        NewRun();
        Application.logMessageReceived += Record;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Record;
        Player.Reset();
    }

    void Record(string condition, string stackTrace, LogType type)
    {
        Log.Add(type == LogType.Log ? condition : type + ": " + condition);
    }

    /// <summary>
    /// Loads the start's scene and runs its first frame.
    /// </summary>
    protected static void Load(bool freeVersion = true)
    {
        MainScene.Load(freeVersion, SettingsServer.Url);
        // The exit's double tap quits by killing the process: here it does nothing.
        Player.SetField(UnityEngine.Object.FindObjectOfType<ExitGame>(), "m_OnClick", new Button.ButtonClickedEvent());
        Player.Step();
    }

    /// <summary>
    /// Quits and starts the app again on the same device.
    /// </summary>
    protected static void Restart(bool freeVersion = true)
    {
        NewRun();
        Load(freeVersion);
    }

    static void NewRun()
    {
        Player.Reset();
        // A new run of the app: the store connection that Purchaser keeps in statics is gone.
        foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(Purchaser).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    protected static GameObject Find(string path)
    {
        GameObject found = Player.Find(path);
        Assert.True(found != null, "nothing at " + path);
        return found;
    }

    protected static T Find<T>(string path)
    {
        return Find(path).GetComponent<T>();
    }

    protected static void Press(string path)
    {
        Assert.True(Find(path).activeInHierarchy, path + " is not shown");
        Find<Button>(path).onClick.Invoke();
        Player.Step();
    }

    protected static string TextAt(string path)
    {
        return Find<Text>(path).text;
    }

    protected bool Logged(string text)
    {
        return Log.Exists(line => line.Contains(text));
    }

    protected int CountLogged(string text)
    {
        return Log.FindAll(line => line.Contains(text)).Count;
    }

    /// <summary>
    /// The parental gate's right answer button, read from its question "a + b = ?".
    /// </summary>
    protected static string RightAnswerPath()
    {
        string[] sum = TextAt("Canvas/Dialogues/ParentalGate/Question").Split(' ');
        string answer = (int.Parse(sum[0]) + int.Parse(sum[2])).ToString();
        for (int i = 0; i < 3; i++)
            if (TextAt("Canvas/Dialogues/ParentalGate/Answer" + i) == answer)
                return "Canvas/Dialogues/ParentalGate/Answer" + i;
        throw new InvalidOperationException("no button shows " + answer);
    }
}

/// <summary>
/// The settings server's stand-in for the tests: serves the stubs/SettingsServer folder on
/// 127.0.0.1, and answers 200 at its root for the connectivity check.
/// </summary>
public static class SettingsServer
{
    public static readonly string Url = Start();

    static string Start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string url = "http://127.0.0.1:" + port + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        string root = Path.Combine(AppContext.BaseDirectory, "SettingsServer");
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string file = Path.Combine(root, context.Request.Url.AbsolutePath.TrimStart('/'));
                byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : System.Text.Encoding.UTF8.GetBytes("ok");
                context.Response.StatusCode = File.Exists(file) || context.Request.Url.AbsolutePath == "/" ? 200 : 404;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return url;
    }
}
