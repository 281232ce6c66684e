/*
 * Runs the song menu in this process for 0.2 s and reads the MusList component on the menu object,
 * to see whether the catalogue list is fetched from the site folder and stored under ListFile,
 * read back from that file, or left to the built-in table. Each test starts with NewPlayer, so
 * that the minute-based check is due. The version file in the site folder decides whether a fetch
 * happens.
 */
using UnityEngine;
using Xunit;

// The song catalogue (MusList) on the song menu's object, in the scene that the host builds, run in
// this process against the site stand-in of this test process.
public class SongCatalogueTests
{
    static string ListFile { get { return Application.persistentDataPath + "17691" + SaveData.HashKey("2542") + "16449"; } }

    // A new data folder whose list was last checked in another minute (the check runs once a minute).
    static void NewPlayer()
    {
        Game.UseDataFolder(Game.NewDataFolder());
        // (Minute + 30) % 60 always differs from the current minute, for example 15 at minute 45,
        // so the stored last-check minute is never the present one.
        PlayerPrefs.SetInt("2325", (DateTime.Now.Minute + 30) % 60);
    }

    static MusList Catalogue()
    {
        // Only 0.2 s of the menu runs, and then the component is read from the objects that the
        // run left behind.
        Program.Run(new StringReader("wait 0.2\n"), TextWriter.Null, Scenes.SongMenu);
        return GameObject.Find(Scenes.SongMenu).GetComponent<MusList>();
    }

    [Fact]
    public void ANewerListIsFetchedAndStoredAndUnreadableHereFallsBackToTheBuiltInTable()
    {
        NewPlayer();
        MusList list = Catalogue();

        // The stored list has exactly the text of the site's list file 10304.
        Assert.Equal(File.ReadAllText(Path.Combine(Game.SiteFolder, "10304")), File.ReadAllText(ListFile));
        Assert.Equal(1, PlayerPrefs.GetInt("19382"));
        Assert.Equal(0, PlayerPrefs.GetInt("2305"));
        Assert.True(list.CheckLoaded());
        Assert.False(list.atualizado);
        // The 223 rows are the same count that the run without a fetched list gives further down.
        Assert.Equal(223, list.GetRows());
    }

    [Fact]
    public void NoListIsFetchedAtTheBuiltInVersionOrWhenTheSiteFails()
    {
        string version = Path.Combine(Game.SiteFolder, "10641");
        try
        {
            // With the site's version at 384, no list file is written; the finally block puts back
            // 385, which the other tests rely on.
            File.WriteAllText(version, "384");
            NewPlayer();
            Assert.True(Catalogue().CheckLoaded());
            Assert.False(File.Exists(ListFile));

            // With the version file gone, the version request fails, and the menu still loads 223
            // rows.
            File.Delete(version);
            NewPlayer();
            MusList list = Catalogue();
            Assert.True(list.CheckLoaded());
            Assert.False(File.Exists(ListFile));
            Assert.Equal(223, list.GetRows());
        }
        finally
        {
            File.WriteAllText(version, "385");
        }
    }

    [Fact]
    public void AStoredVersionAboveTheBuiltInOneReadsItsListFileInsteadOfFetching()
    {
        NewPlayer();
        // Stored version 390 together with a list file already in place means 19382 stays 0, so no
        // fetch happens, while 2305 is reset to 0.
        PlayerPrefs.SetInt("2305", 390);
        File.WriteAllText(ListFile, File.ReadAllText(Path.Combine(Game.SiteFolder, "10304")));
        MusList list = Catalogue();

        Assert.Equal(0, PlayerPrefs.GetInt("19382"));
        Assert.Equal(0, PlayerPrefs.GetInt("2305"));
        Assert.True(list.CheckLoaded());
        Assert.Equal(223, list.GetRows());

        File.Delete(ListFile);
        PlayerPrefs.SetInt("2305", 390);
        // The minute is moved away again, so the check runs on this second load as well; without a
        // list file, 19382 then becomes 1.
        PlayerPrefs.SetInt("2325", (DateTime.Now.Minute + 30) % 60);
        Catalogue();
        Assert.Equal(1, PlayerPrefs.GetInt("19382"));
    }
}
