// Stand-in for the launcher's web server (accounts, comments, change logs, kept in memory) and for
// its catalogue (the files under Catalogue/). A route is matched by the end of the path, so any base
// address works; the catalogue's links, written {serveur}, point back at this server. A password comes
// in a posted form, the other fields in the address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public static class Serveur
{
    class Compte { public string Mail, Hash, Nom, Utilisateur, Naissance; public List<string> Jeux = new List<string>(); }

    static readonly List<Compte> Comptes = new List<Compte>();
    static readonly Dictionary<string, List<string>> Commentaires = new Dictionary<string, List<string>>();
    static readonly string Catalogue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Catalogue");

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        Start(port);
        Console.WriteLine("Serveur : http://localhost:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try { Repondre(listener.GetContext(), "http://localhost:" + port + "/"); }
                catch (Exception e) { Console.Error.WriteLine(e.Message); }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static string Hash(string value)
    {
        return string.Concat(SHA384.Create().ComputeHash(Encoding.Default.GetBytes(value)).Select(b => b.ToString("x2")));
    }

    static void Repondre(HttpListenerContext c, string adresse)
    {
        string[] url = c.Request.RawUrl.Split(new[] { '?' }, 2);
        string chemin = Uri.UnescapeDataString(url[0]);
        var q = Champs(url.Length > 1 ? url[1] : "");
        var f = Champs(new StreamReader(c.Request.InputStream).ReadToEnd().Replace('+', ' '));
        byte[] corps;
        lock (Comptes) corps = Route(chemin, k => q.ContainsKey(k) ? q[k] : "", k => f.ContainsKey(k) ? f[k] : "", adresse);
        if (corps == null) { c.Response.StatusCode = 404; corps = new byte[0]; }
        c.Response.ContentLength64 = corps.Length;
        c.Response.OutputStream.Write(corps, 0, corps.Length);
        c.Response.Close();
    }

    // The fields of a query or of a posted form: name=value pairs joined by &.
    static Dictionary<string, string> Champs(string texte)
    {
        var champs = new Dictionary<string, string>();
        if (texte != "")
            foreach (string paire in texte.Split('&'))
            {
                string[] kv = paire.Split(new[] { '=' }, 2);
                champs[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
        return champs;
    }

    // hash: mdp is the password's hash (true), the password (false), or either (null).
    static Compte Trouver(Func<Compte, bool> qui, string mdp, bool? hash)
    {
        return Comptes.FirstOrDefault(a => qui(a) && (hash != false && a.Hash == mdp || hash != true && a.Hash == Hash(mdp)));
    }

    // q: the fields of the address; f: those of the posted form, where the passwords travel.
    static byte[] Route(string chemin, Func<string, string> q, Func<string, string> f, string adresse)
    {
        string texte = null;
        if (chemin.EndsWith("/connect.php"))
        {
            Compte a = Trouver(x => x.Mail == q("id"), f("mdp"), q("hash") == "true");
            texte = a == null ? "Adresse mail ou mot de passe incorrect"
                : "Connection succesful !<br><br>" + a.Nom + "<br>" + a.Utilisateur + "<br>" + a.Naissance + "<br><b>Jeux :</b><dd>" + string.Join("<dd>", a.Jeux);
        }
        else if (chemin.EndsWith("/create.php"))
        {
            if (Comptes.Any(a => a.Mail == q("mail")))
                texte = "Cette adresse mail est déjà utilisée";
            else
            {
                Comptes.Add(new Compte { Mail = q("mail"), Hash = Hash(f("mdp")), Nom = q("name"), Utilisateur = q("username"), Naissance = q("birth") });
                texte = "Registration succesful !";
            }
        }
        else if (chemin.EndsWith("/commentary/add.php"))
        {
            Compte a = Trouver(x => x.Utilisateur == q("id"), f("mdp"), null);
            if (a == null) texte = "Identifiant ou mot de passe incorrect";
            else
            {
                if (!Commentaires.ContainsKey(q("game"))) Commentaires[q("game")] = new List<string>();
                Commentaires[q("game")].Insert(0, q("name") + " ; " + q("content") + " ; " + q("object") + " ; " + q("date"));
                texte = "Commentaire ajouté";
            }
        }
        else if (chemin.EndsWith("/commentary/"))
        {
            List<string> liste;
            if (!Commentaires.TryGetValue(q("game"), out liste)) liste = new List<string>();
            int min = Math.Min(int.Parse(q("min")), liste.Count), max = Math.Min(int.Parse(q("max")), liste.Count);
            texte = string.Concat(liste.Skip(min).Take(max - min).Select(l => l + "<br>")) + liste.Count;
        }
        else if (chemin.EndsWith("/history/"))
        {
            string[] p = chemin.Split('/');
            string fichier = Path.Combine(Catalogue, "Historique", q("p"), p[p.Length - 3]);
            if (!File.Exists(fichier)) return null;
            texte = "<style>ul{margin: 0;} b{font-size: 25px;}</style>\r\n";
            foreach (string ligne in File.ReadAllLines(fichier))
            {
                string[] v = ligne.Split('|');
                texte += "<b>" + v[0] + "</b><BR/><ul>\n" + string.Concat(v.Skip(1).Select(n => "<li>" + n + "</li>\n")) + "</ul><BR />";
            }
        }
        else
        {
            string[] p = chemin.Trim('/').Split('/');
            for (int i = 0; i < p.Length && texte == null; i++)
            {
                string fichier = Path.Combine(Catalogue, string.Join("/", p, i, p.Length - i));
                if (File.Exists(fichier))
                {
                    if (fichier.EndsWith(".png")) return File.ReadAllBytes(fichier);
                    texte = File.ReadAllText(fichier).Replace("{serveur}", adresse);
                }
            }
        }
        return texte == null ? null : Encoding.UTF8.GetBytes(texte);
    }
}
