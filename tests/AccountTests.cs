/*
 * Tests that drive the Home scene through the sign-in and registration pages against the test
 * server. They check a correct and a wrong sign-in, the account file kept for a remembered
 * sign-in, registration, each validation message and sign-out.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AccountTests : SceneTest
{
    /// <summary>
    /// The sign-in page's expected texts for a bad mail and a too-short password; one case expects
    /// both messages on two lines.
    /// </summary>
    const string Mauvais = "L'adresse mail doit être valide", Court = "Le mot de passe doit comporter plus de 4 caractères";

    [Fact]
    public void SignInShowsTheConnectedPageOrTheServersMessage()
    {
        Start();
        SignIn();
        Assert.True(Shown("Compte/Connecte"));
        Assert.True(Clickable("Menu/Liste") && Clickable("Menu/Telechargements"));
        // The name comes back from the server for the account that SignIn created.
        Assert.Equal(UserName, Launcher<Account>().UserName);

        // After signing out, a wrong password gives the server's message and the games list stays
        // locked.
        Do("click Compte/Connecte/Deconnexion", "type Compte/SeConnecter/Mail " + Mail, "type Compte/SeConnecter/MotDePasse faux", "click Compte/SeConnecter/Connexion");
        Assert.Equal("Adresse mail ou mot de passe incorrect", Text("Compte/SeConnecter/Erreur/Message"));
        Assert.False(Clickable("Menu/Liste"));

        // No server there: the error is shown and the loading panel goes.
        Launcher<Account>().URL = "http://localhost:1/";
        Do("click Compte/SeConnecter/Connexion");
        Assert.True(Shown("Compte/SeConnecter/Erreur") && !Shown("Compte/Chargement"));
    }

    [Fact]
    public void RememberedAccountSignsInAgainAtStart()
    {
        Start();
        SignIn(remember: true);
        // The remembered account is a key 1 for the mail and a key 2 for Account.Hash of the
        // password, the SHA-384 hex checked in EncryptionTests.
        Assert.Equal(new[] { "1 = " + Mail, "2 = " + Account.Hash("secret") }, File.ReadAllLines(Path.Combine(Folder, "account.account")));

        // Start rebuilds the scene on the same Folder, so the saved file signs the user in without
        // typing.
        Start();
        Assert.True(Shown("Compte/Connecte"));
        Assert.Equal(UserName, Launcher<Account>().UserName);

        // With SeSouvenir turned off before signing in again, the mail is kept but key 2 is
        // written empty.
        Do("click Compte/Connecte/Deconnexion", "toggle Compte/SeConnecter/SeSouvenir");
        SignIn();
        Assert.Equal(new[] { "1 = " + Mail, "2 = " }, File.ReadAllLines(Path.Combine(Folder, "account.account")));
    }

    [Fact]
    public void RegistrationCreatesTheAccountAndSignsIn()
    {
        Start();
        // A random name keeps reruns against the same server from clashing with an existing
        // account.
        string user = "r" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Do("type Compte/SeConnecter/Mail " + user + "@exemple.fr", "type Compte/SeConnecter/MotDePasse secret", "click Compte/SeConnecter/Inscription");
        Assert.True(Shown("Compte/SInscrire"));
        Do("click Compte/SInscrire/Retour");
        Assert.True(Shown("Compte/SeConnecter") && !Shown("Compte/SInscrire"));

        Do("click Compte/SeConnecter/Inscription", "type Compte/SInscrire/Nom Jean Dupont", "type Compte/SInscrire/NomUtilisateur " + user,
            "type Compte/SInscrire/Anniversaire 01/02/2000", "click Compte/SInscrire/Valider");
        Assert.True(Shown("Compte/Connecte"));
        // Asking connect.php with the posted password "secret" confirms that registration created
        // the account with the password typed on the sign-in page.
        Assert.StartsWith("Connection succesful !", Post("connect.php?id=" + user + "@exemple.fr&hash=false"));
    }

    [Theory]
    [InlineData("jean", "secret", "", "", "", Mauvais)]
    [InlineData("jean@exemple.fr", "abc", "", "", "", Court)]
    [InlineData("jean@", "", "", "", "", Mauvais + "\n" + Court)]
    [InlineData("j@e.fr", "secret", "Jean Dupont", "jd", "1/2/2000", "La date d'anniversaire doit être valide")]
    [InlineData("j@e.fr", "secret", "Jean", "jd", "01/02/2000", "Le nom et le prénom doivent être valide")]
    [InlineData("j@e.fr", "secret", "Jean Dupont", "j", "01/02/2000", "Le nom d'utilisateur doit comporter plus de 2 charactères")]
    [InlineData("j@e.fr", "secret", "J D", "", "", "Le nom, le prénom, le nom d'utilistateur et la date d'anniversaire doivent être valide")]
    public void RegistrationNamesEachWrongField(string mail, string mdp, string nom, string user, string naissance, string message)
    {
        Start();
        Do("type Compte/SeConnecter/Mail " + mail, "type Compte/SeConnecter/MotDePasse " + mdp, "click Compte/SeConnecter/Inscription");
        // An empty nom marks cases that fail on the sign-in page itself, for example "jean" with
        // no at sign, so the registration form is never filled.
        if (nom != "")
            Do("type Compte/SInscrire/Nom " + nom, "type Compte/SInscrire/NomUtilisateur " + user, "type Compte/SInscrire/Anniversaire " + naissance, "click Compte/SInscrire/Valider");
        // The expected texts use \n and are turned into Environment.NewLine before being compared
        // with the page.
        Assert.Equal(message.Replace("\n", Environment.NewLine), Text("Compte/SeConnecter/Erreur/Message"));
        Assert.False(Shown("Compte/Connecte"));
    }

    [Fact]
    public void SignOutEmptiesTheAccountAndForgetsIt()
    {
        Start();
        SignIn(remember: true);
        Do("click Compte/Connecte/Deconnexion");
        Assert.True(Shown("Compte/SeConnecter") && !Shown("Compte/Connecte"));
        Assert.Equal("", Launcher<Account>().UserName);
        Assert.Empty(Launcher<Account>().Games);
        // Signing out also deletes the file written by the remembered sign-in.
        Assert.False(File.Exists(Path.Combine(Folder, "account.account")));
    }
}
