/*
 * Base for the scene tests. A static constructor starts one test server on a free local port, and
 * each test gets its own temporary data folder, deleted by Dispose. Tests build a scene, then act
 * and check through the Engine by object paths. Parallel runs are turned off because the server,
 * the scene and the swapped console are shared by every test.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a scene as the example builds it, against the stand-in server, with a fresh data folder.
public abstract class SceneTest : IDisposable
{
    protected static readonly string Server;
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));
    protected string Mail, UserName;

    static SceneTest()
    {
        // Port 0 makes the system pick a free port, which is released and then given to Serveur.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Serveur.Start(port);
        Server = "http://localhost:" + port + "/";
    }

    public void Dispose() { Directory.Delete(Folder, true); }

    protected void Start(string scene = "Home")
    {
        Example.Build(scene, Server, Folder);
        // 0.3 seconds of engine time lets the scene's first requests answer.
        Engine.Run(0.3f);
    }

    protected static void Do(params string[] commands) { foreach (string c in commands) Engine.Do(c); }

    protected static string Text(string path) { return Engine.Find(path).GetComponent<Text>().text; }
    protected static bool Shown(string path) { return Engine.Find(path).activeInHierarchy; }
    protected static bool Clickable(string path) { return Engine.Find(path).GetComponent<Button>().interactable; }
    protected static T Launcher<T>() { return Engine.Find("Lanceur").GetComponent<T>(); }

    // An account made on the server, then signed in from the sign-in page.
    protected void SignIn(bool remember = false)
    {
        // Each call creates a new account, so tests never share one.
        UserName = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Mail = UserName + "@exemple.fr";
        // The account gets the password "secret" from Post's form, the password typed below.
        Post("create.php?mail=" + Mail + "&username=" + UserName + "&name=Jean%20Dupont&birth=01/02/2000");
        Do("type Compte/SeConnecter/Mail " + Mail, "type Compte/SeConnecter/MotDePasse secret");
        if (remember) Do("toggle Compte/SeConnecter/SeSouvenir");
        Do("click Compte/SeConnecter/Connexion");
    }

    // A request to the server with the password in its form.
    protected static string Post(string route)
    {
        // Every route is posted with mdp set to "secret".
        return Encoding.UTF8.GetString(new WebClient().UploadValues(Server + route, new NameValueCollection { { "mdp", "secret" } }));
    }

    protected static void OpenGame(int n, string list = "click Menu/Liste")
    {
        Do(list, "click Contenu/Liste/Jeux/Jeu " + n);
    }

    /// <summary>
    /// Runs the action with console output captured and the given text as input; output is restored
    /// even if the action throws, input is not.
    /// </summary>
    protected static string Console(Action action, string input = "")
    {
        TextWriter output = System.Console.Out;
        var captured = new StringWriter();
        System.Console.SetOut(captured);
        System.Console.SetIn(new StringReader(input));
        try { action(); }
        finally { System.Console.SetOut(output); }
        return captured.ToString();
    }
}
