/*
 * Runs the shop for the game selected in the Download_Manager. StartShoping caches the price,
 * sprite and name, then fills the preview. Acheter adds free games to the Account's Games and
 * shows a result panel. FinishShoping hands control back to the Download_Manager. Two helpers
 * Base64-encode encrypted text with its IV in front.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using System.Security.Cryptography;

public class Shop : MonoBehaviour {
   Menu _Menu;
   mMenu _mMenu;
    Download_Manager DM;
    Account Acc;
    public GameObject ShopPanel;
    GameObject Aperçu;
    Sprite IMG;
    string Name;
    float Prix;
    // Use this for initialization
    void Start () {
        Acc = GetComponent<Account>();
        // The active scene name decides which menu is set: _Menu for "Home", _mMenu for "Mobile".
        if (SceneManager.GetActiveScene().name == "Home") _Menu = Acc._Menu.GetComponent<Menu>();
        else if (SceneManager.GetActiveScene().name == "Mobile") _mMenu = GameObject.Find("Menu").GetComponent<mMenu>();
        DM = GetComponent<Download_Manager>();
        // Child 0 of ShopPanel is the preview, whose children 0, 1 and 2 hold the image, name and
        // price.
        Aperçu = ShopPanel.transform.GetChild(0).gameObject;
    }
    public void ChangMenu(int n)
    {
        for (int i = 0; i < ShopPanel.transform.childCount; i++)
        {
            // Only child n stays active, so an out-of-range n hides every panel.
            ShopPanel.transform.GetChild(i).gameObject.SetActive(i == n);
        }
    }
    public void StartShoping(float prix, Sprite img)
    {
        IMG = img;
        // The name comes from DM.GameNumber, so that index must already point at the selected
        // game.
        Name = DM.JeuxDispo[DM.GameNumber];
        Prix = prix;
        if (SceneManager.GetActiveScene().name == "Home") _Menu.NMenu = 5;
        else if (SceneManager.GetActiveScene().name == "Mobile") _mMenu.OpenNewContenu(6);
        ChangMenu(0);
        Aperçu.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = IMG;
        Aperçu.transform.GetChild(1).gameObject.GetComponent<Text>().text = Name;
        Aperçu.transform.GetChild(2).gameObject.GetComponent<Text>().text = prix + "€";
    }
    public void Acheter()
    {
        // Only a price of exactly 0 counts as free; any other price shows panel 1.
        if(Prix == 0)
        {
            // Union drops duplicates, so getting an owned game again leaves Games unchanged.
            Acc.Games = Acc.Games.Union(new string[] { Name }).ToArray();
            print("Le Jeu à été ajouté à sa collection \n" + Name + "  " +Encrypt("ENCRYPTION_PASSWORD_PLACEHOLDER", Name));
            ChangMenu(2);
        }
        else { ChangMenu(1); }
    }
    public void FinishShoping()
    {
        DM.ChangGame(DM.GameNumber);
    }

    public string EncryptRJ256(string mdp, string original_text)
    {
        var rijndaelManaged = new RijndaelManaged
        {
            Padding = PaddingMode.PKCS7,
            Mode = CipherMode.CBC,
            KeySize = 256,
            BlockSize = 256,
        };
        // With a 256-bit block size the IV is 32 bytes; it is put before the ciphertext so a
        // reader can split it off.
        rijndaelManaged.GenerateIV();
        var key = System.Text.Encoding.UTF8.GetBytes(mdp);
        using (var encryptor = rijndaelManaged.CreateEncryptor(key, rijndaelManaged.IV))
        using (var memoryStream = new MemoryStream())
        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
        {
            var plainBytes = System.Text.Encoding.UTF8.GetBytes(original_text);
            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            cryptoStream.FlushFinalBlock();

            var cipherTextBytes = memoryStream.ToArray();
            return Convert.ToBase64String(rijndaelManaged.IV.Concat(cipherTextBytes).ToArray());
        }
       
    }
    public string Encrypt(string password, string plainText)
    {
        if (plainText == null)
        {
            throw new ArgumentNullException("plainText");
        }
        if (string.IsNullOrEmpty(password))
        {
            throw new ArgumentNullException("password");
        }
        DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
        cryptoProvider.GenerateIV();
        // The random 8-byte IV is also the PBKDF2 salt, so the same password yields a different
        // key on each call.
        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, cryptoProvider.IV, 1000);
        byte[] key = pdb.GetBytes(8);

        using (var ms = new MemoryStream())
        using (var cs = new CryptoStream(ms, cryptoProvider.CreateEncryptor(key, cryptoProvider.IV), CryptoStreamMode.Write))
        {
            // The IV is written to ms before any encrypted bytes, which gives output ordered as IV
            // then ciphertext.
            ms.Write(cryptoProvider.IV, 0, cryptoProvider.IV.Length);

            byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            cs.Write(plainBytes, 0, plainBytes.Length);
            cs.FlushFinalBlock();

            return Convert.ToBase64String(ms.ToArray());
        }
    }
}
