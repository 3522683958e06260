using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds a scene as Unity loads one: objects under an inactive root, fields set, then the root
/// activated. Every test starts from a clean stand-in, with the desktop in a temporary home, and
/// with the stand-in servers of an earlier test stopped.
/// </summary>
public abstract class SceneTest
{
    public static readonly string Desktop;

    static SceneTest()
    {
        string home = Path.Combine(Path.GetTempPath(), "simulator-home-" + Guid.NewGuid().ToString("N"));
        Desktop = Path.Combine(home, "Desktop");
        Directory.CreateDirectory(Desktop);
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
    }

    [ModuleInitializer]
    internal static void UseInvariantCulture()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        RuntimeHelpers.RunClassConstructor(typeof(SceneTest).TypeHandle);
    }

    protected readonly GameObject Root;
    protected readonly string Store = Path.Combine(Path.GetTempPath(), "simulator-store-" + Guid.NewGuid().ToString("N"));
    private static WebApplication _server;

    protected SceneTest()
    {
        _server?.StopAsync().Wait();
        _server = null;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Player.Reset();
        PauseApplication.IsApplicationPause = false;
        Root = new GameObject("Scene");
        Root.SetActive(false);
    }

    /// <summary>A new object under parent (the scene root by default) holding a T.</summary>
    protected T Make<T>(string name = null, GameObject parent = null) where T : Component
    {
        var gameObject = new GameObject(name ?? typeof(T).Name);
        gameObject.transform.SetParent((parent ?? Root).transform);
        return gameObject.AddComponent<T>();
    }

    /// <summary>A new object under parent holding a T, with its serialized fields set from pairs of name and value.</summary>
    protected T Make<T>(GameObject parent, params object[] fields) where T : Component
    {
        T component = Make<T>(null, parent);
        SetAll(component, fields);
        return component;
    }

    protected static void Set(object target, string field, object value) => Player.Set(target, field, value);

    /// <summary>Sets serialized fields from pairs of name and value.</summary>
    protected static void SetAll(object target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2) Player.Set(target, (string)fields[i], fields[i + 1]);
    }

    /// <summary>A new empty object under parent (the scene root by default).</summary>
    protected GameObject Obj(string name = "Object", GameObject parent = null)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent((parent ?? Root).transform);
        return gameObject;
    }

    /// <summary>Runs frames of the given length until the condition holds; false after the time limit.</summary>
    protected static bool RunUntil(Func<bool> done, float limit = 60, float frame = 0.1f)
    {
        for (float t = 0; t < limit && !done(); t += frame) Player.Frame(frame);
        return done();
    }

    /// <summary>Activates the scene (Awake, OnEnable) and runs its first frame (Start).</summary>
    protected void Play()
    {
        Root.SetActive(true);
        Player.Frame(0.02f);
    }

    /// <summary>Starts the stand-in servers in this process, storing into Store; returns their address.</summary>
    protected string Serve()
    {
        _server = Servers.StubServers.Build(new[] { Store, "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
        _server.StartAsync().Wait();
        return _server.Urls.First();
    }

    /// <summary>Runs frames until the condition holds; false after ten seconds of real time (for answers over HTTP).</summary>
    protected static bool WaitUntil(Func<bool> done, float frame = 0.1f)
    {
        for (DateTime end = DateTime.Now.AddSeconds(10); !done() && DateTime.Now < end; Thread.Sleep(5)) Player.Frame(frame);
        return done();
    }

    /// <summary>The one statement the LRS holds, once it is written.</summary>
    protected JObject Statement()
    {
        JObject statement = null;
        Assert.True(WaitUntil(() =>
        {
            try { statement = JObject.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(Store, "xapi")).Single())); }
            catch (Exception) { }
            return statement != null;
        }));
        return statement;
    }
}
