using System.Reflection;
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

        Engine.Reset();
        Assert.Equal("Ana;1", SaveData.GetString("name"));
        Assert.Equal(42, SaveData.GetInt("stars"));
        Assert.Equal(0.25f, SaveData.GetFloat("offset"));
        Assert.False(PlayerPrefs.HasKey("name"));
        Assert.Equal(string.Empty, SaveData.GetString("missing"));
    }

    [Fact]
    public void SaveDataMovesAnOldFormEntryToTheNewForm()
    {
        Game.UseDataFolder(Game.NewDataFolder());
        string oldName = SaveData.HashKey("stars");
        PlayerPrefs.SetString(oldName, new DesCipher().Encrypt("7", "CIPHER_KEY_PREFIX"));

        Assert.Equal(7, SaveData.GetInt("stars"));
        Assert.False(PlayerPrefs.HasKey(oldName));
        Assert.True(PlayerPrefs.HasKey(SaveData.HashKey("stars" + PlayerPrefsDefine.playerPrefix)));
        Assert.Equal(7, SaveData.GetInt("stars"));
    }

    [Fact]
    public void DesCipherRoundTripAndWrongPassword()
    {
        DesCipher cipher = new DesCipher();
        Assert.True(cipher.DecryptStringFromBytes(cipher.Encrypt("canção", "pw"), "pw", out string text));
        Assert.Equal("canção", text);

        // Made by Encrypt("segredo", "certa"); its IV is random, so it is fixed here.
        Assert.True(cipher.DecryptStringFromBytes(Ciphertext, "certa", out text));
        Assert.Equal("segredo", text);
        Assert.False(cipher.DecryptStringFromBytes(Ciphertext, "errada", out text));
        Assert.Equal(string.Empty, text);
    }

    const string Ciphertext = "5fMxsA8HPxByPvOgWPYRQQ==";

    [Fact]
    public void ErrorLoggerReadsBackWhatItSaved()
    {
        Game.UseDataFolder(Game.NewDataFolder());
        Reload();
        ErrorLogger.SetString("token:1", "a;b:c&x");
        ErrorLogger.SetInt("plays", 3);
        ErrorLogger.Save();

        Reload();
        Assert.Equal("a;b:c&x", ErrorLogger.GetString("token:1"));
        Assert.Equal(3, ErrorLogger.GetInt("plays"));
    }

    // A new load of the store, as at the game's next start.
    static void Reload()
    {
        typeof(ErrorLogger).TypeInitializer.Invoke(null, null);
    }
}
