/*
 * Checks the two stores and the cipher. SaveData keeps values encrypted in PlayerPrefs under
 * hashed names, moving entries of the old name form to the new one. ErrorLogger is a file-backed
 * store; each test step loads it anew through Reload, in a new collectible AssemblyLoadContext, so
 * its static state starts empty as on a new game start, and Call invokes its static methods by
 * name.
 */
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

public class StoreTests
{
    [Fact]
    public void SaveDataKeepsStringsIntsAndFloatsEncrypted()
    {
        Game.UseDataFolder(Game.NewDataFolder());
        SaveData.SetString("name", "Ana;1");
        SaveData.SetInt("stars", 42);
        SaveData.SetFloat("offset", 0.25f);

        // The values still read back after Engine.Reset.
        Engine.Reset();
        Assert.Equal("Ana;1", SaveData.GetString("name"));
        Assert.Equal(42, SaveData.GetInt("stars"));
        Assert.Equal(0.25f, SaveData.GetFloat("offset"));
        // The plain name is not a PlayerPrefs key, so entries are kept under another name.
        Assert.False(PlayerPrefs.HasKey("name"));
        Assert.True(SaveData.HasKey("stars"));
        Assert.False(SaveData.HasKey("missing"));
        Assert.Equal(string.Empty, SaveData.GetString("missing"));
    }

    [Fact]
    public void SaveDataMovesAnOldFormEntryToTheNewForm()
    {
        Game.UseDataFolder(Game.NewDataFolder());
        // The old form is the value encrypted with CIPHER_KEY_PREFIX under HashKey(name) alone,
        // while the new form hashes name plus playerPrefix.
        string oldName = SaveData.HashKey("stars");
        PlayerPrefs.SetString(oldName, new DesCipher().Encrypt("7", "CIPHER_KEY_PREFIX"));

        // The first read moves the entry, removing the old key and writing the new one, and the
        // second read is then served from the new form.
        Assert.Equal(7, SaveData.GetInt("stars"));
        Assert.False(PlayerPrefs.HasKey(oldName));
        Assert.True(PlayerPrefs.HasKey(SaveData.HashKey("stars" + PlayerPrefsDefine.playerPrefix)));
        Assert.Equal(7, SaveData.GetInt("stars"));
    }

    [Fact]
    public void DesCipherRoundTripAndWrongPassword()
    {
        DesCipher cipher = new DesCipher();
        // Non-ASCII text survives a round trip with the same password.
        Assert.True(cipher.DecryptStringFromBytes(cipher.Encrypt("canção", "pw"), "pw", out string text));
        Assert.Equal("canção", text);

        // Made by Encrypt("segredo", "certa"); its IV is random, so it is fixed here.
        Assert.True(cipher.DecryptStringFromBytes(Ciphertext, "certa", out text));
        Assert.Equal("segredo", text);
        // A wrong password returns false and sets the text to empty.
        Assert.False(cipher.DecryptStringFromBytes(Ciphertext, "errada", out text));
        Assert.Equal(string.Empty, text);
    }

    const string Ciphertext = "5fMxsA8HPxByPvOgWPYRQQ==";

    [Fact]
    public void ErrorLoggerReadsBackWhatItSaved()
    {
        Game.UseDataFolder(Game.NewDataFolder());
        Type store = Reload();
        // The ;, :, & characters in the key and value check that separators survive a save and a
        // load.
        Call(store, "SetString", "token:1", "a;b:c&x");
        Call(store, "SetInt", "plays", 3);
        Call(store, "Save");

        store = Reload();
        Assert.Equal("a;b:c&x", Call(store, "GetString", "token:1"));
        Assert.Equal(3, Call(store, "GetInt", "plays"));
        Call(store, "Remove", "plays");
        Call(store, "Save");

        store = Reload();
        Assert.Equal(false, Call(store, "Contains", "plays"));
        // A null value is saved as no entry, and the rest is written.
        Call(store, "SetInt", "plays", 4);
        Call(store, "SetString", "none", null);
        Call(store, "Save");

        store = Reload();
        Assert.Equal(4, Call(store, "GetInt", "plays"));
        Assert.Null(Call(store, "GetString", "none"));
        // The plain file takes the encrypted one's place.
        Call(store, "SetEncryption", false);
        Call(store, "SetInt", "plays", 5);
        Call(store, "Save");

        store = Reload();
        Assert.Equal(5, Call(store, "GetInt", "plays"));
        Call(store, "Clear");
        Call(store, "Save");

        store = Reload();
        Assert.Equal(false, Call(store, "Contains", "token:1"));
        // A save that can't write keeps the store, and writes it once it can.
        string file = Path.Combine(Application.persistentDataPath, "member_encrypt.xml");
        File.Delete(file);
        // A directory with the file's name makes the write fail, while the value stays readable in
        // memory until the directory is removed and Save succeeds.
        Directory.CreateDirectory(file);
        Call(store, "SetInt", "plays", 6);
        Call(store, "Save");
        Assert.Equal(6, Call(store, "GetInt", "plays"));
        Directory.Delete(file);
        Call(store, "Save");
        Assert.Equal(6, Call(Reload(), "GetInt", "plays"));
    }

    // A new load of the store, as at the game's next start: a new copy of the game's scripts, on
    // the same engine stand-in.
    internal static Type Reload()
    {
        // Passing true makes the context collectible; loading the game's assembly file again
        // yields a separate ErrorLogger type with fresh static fields.
        return new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(ErrorLogger).Assembly.Location).GetType("ErrorLogger");
    }

    internal static object Call(Type store, string method, params object[] args)
    {
        // The target is null because the methods are static; results come back boxed, so asserts
        // compare them with 3, false or null.
        return store.GetMethod(method).Invoke(null, args);
    }
}
