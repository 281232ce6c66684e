/*
 * Tests three groups of helpers, each in a fresh data folder: the device checks (permission state,
 * storage path, a logged permission request, applying a device profile), the UI helpers (a toggle
 * that mirrors its check mark, a hold timer, hiding the touch keyboard) and the deep-link handler.
 * Engine.Output is swapped to a StringWriter to capture log lines.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The helper scripts that the song menu, the game scene and the lobby call, each through its own call.
public class HelperTests
{
    [Fact]
    public void DeviceHelpersAnswerOnThisMachine()
    {
        // A new data folder keeps values saved by other tests out of this one.
        Game.UseDataFolder(Game.NewDataFolder());
        StringWriter log = new StringWriter();
        Engine.Output = log;

        Assert.False(AndroidPermissionChecker.IsPermissionGranted());
        Assert.Equal(Application.persistentDataPath, StoragePathResolver.ResolveStoragePath());
        new GameObject("permissions").AddComponent<AndroidPermissions>().RequestPermissionBatch();
        Assert.Equal("log: 16400android.permission.READ_EXTERNAL_STORAGE16614 Granted\n", log.ToString());
        Assert.True(DeviceProfile.ApplyDeviceProfile(ResourceLoader.GetCachedString(22752)));
        Assert.Equal(1792, DeviceProfile.Width);
        Engine.Output = Console.Out;
    }

    [Fact]
    public void ToggleHoldAndKeyboardHelpers()
    {
        Game.UseDataFolder(Game.NewDataFolder());
        GameObject check = new GameObject("checkOn", typeof(RectTransform));
        check.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(20f, 5f, 0f);
        GameObject toggle = new GameObject("toggle", typeof(Toggle));
        toggle.AddComponent<ToggleGF>().checkOn = check;
        ButtonHold hold = new GameObject("row", typeof(ButtonHold)).GetComponent<ButtonHold>();
        // One frame lets the new components start up before the toggle changes.
        Engine.Frame();

        toggle.GetComponent<Toggle>().isOn = true;
        // Turning the toggle on flips the check's x from 20 to -20 and keeps y at 5. The positions
        // are compared as strings, so float formatting decides equality.
        Assert.Equal(new Vector3(-20f, 5f, 0f).ToString(), check.GetComponent<RectTransform>().anchoredPosition3D.ToString());

        hold.OnPointerDown(null);
        Engine.RunFor(0.5f);
        // After 0.5 s of simulated time, the range allows for frame-step slack.
        Assert.InRange(hold.GetHoldDuration(), 0.45f, 2f);
        hold.ResetHoldTimer();
        Assert.InRange(hold.GetHoldDuration(), 0f, 0.1f);

        // The keyboard is opened first so that hiding it has something visible to close.
        TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false);
        new GameObject("chat").AddComponent<TouchKeyboardEx>().HideKeyboard();
        Assert.False(TouchScreenKeyboard.visible);
    }

    [Fact]
    public void DeepLinkKeepsWhatFollowsTheLinkPrefix()
    {
        Game.UseDataFolder(Game.NewDataFolder());
        UnityDeeplinks links = new GameObject("24029").AddComponent<UnityDeeplinks>();
        Assert.Equal(string.Empty, links.deepVal);

        links.onDeeplink("https://rhythm-app.example/mobile/link/2398742");
        Assert.Equal("2398742", links.deepVal);

        // The first one stays through scene loads; the next scene's own is destroyed.
        Engine.Frame();
        // After the scene load, a second object of the same name is destroyed by the next frame,
        // while the first stays findable.
        Engine.LoadScene("16658");
        UnityDeeplinks second = new GameObject("24029").AddComponent<UnityDeeplinks>();
        Engine.Frame();
        Assert.True(second == null);
        Assert.Same(links, GameObject.Find("24029").GetComponent<UnityDeeplinks>());
    }
}
