/*
 * Keeps process-wide settings in static members: sync offsets read from PlayerPrefs with built-in
 * fallbacks, the site, version, contact and language strings, the names of keys, texts and
 * folders, screen and video sizes, and a seeded integer generator. Some strings are fetched from
 * ResourceLoader's cached string table by id; the others are literals, most of them equal to their
 * property's name. SyncSettings, GameInfo and ScreenSettings are used without any set-up call,
 * while RandomGenerator is the one type with per-instance state.
 */
using UnityEngine;

public class SyncSettings {
  private static float fSincroPlat = 0.0667f;
  private static float fSincroPlatAt = 0.1833f;
  private static float fSincroYtPlat = 0.1667f;

  /// <summary>
  /// Each getter reads PlayerPrefs under a cached-string key and falls back to its field, and the
  /// setter writes only the field. So with nothing stored, setting SincroPlat to 0.1 makes it read
  /// 0.1, but once the key holds a value, that stored value is read whatever was set.
  /// </summary>
  public static float SincroPlat {
    get { return PlayerPrefs.GetFloat(ResourceLoader.GetCachedString(21919), fSincroPlat); }
    set { fSincroPlat = value; }
  }

  public static float SincroPlatAt {
    get { return PlayerPrefs.GetFloat(ResourceLoader.GetCachedString(21608), fSincroPlatAt); }
    set { fSincroPlatAt = value; }
  }

  public static float SincroYtPlat {
    get { return PlayerPrefs.GetFloat(ResourceLoader.GetCachedString(21607), fSincroYtPlat); }
    set { fSincroYtPlat = value; }
  }
}

public class GameInfo {
	/// <summary>
	/// These initialisers run once, when GameInfo is first used, and keep their strings; the
	/// getters further down that call ResourceLoader fetch again on each read.
	/// </summary>
	private static string siteHttp = ResourceLoader.GetCachedString(18069);
	private static int versaoGame = 75;
	private static string versaoGameLabel = ResourceLoader.GetCachedString(21618);
	private static string email = ResourceLoader.GetCachedString(21576);

	public static string Http {
		get { return siteHttp; }
	}
	public static int VersaoGame {
		get { return versaoGame; }
	}
	public static string VersaoGameLb {
		get { return versaoGameLabel; }
	}
	public static string Email {
		get { return email; }
	}
	// Folders under the storage root that MenuMus builds from the same ids.
	public static string localUser { get { return ResourceLoader.GetCachedString(21585); } }
	public static string DeprecatedLocation { get { return ResourceLoader.GetCachedString(21518); } }
	public static string localResumo { get { return ResourceLoader.GetCachedString(21718); } }
	// The language key and codes that GameController, MenuMus and Multiplayer read; the API level
	// key that MenuMus reads.
	public static string PrefIdioma { get { return ResourceLoader.GetCachedString(16874); } }
	public static string versao { get { return ResourceLoader.GetCachedString(22818); } }
	public static string LanguageES { get { return ResourceLoader.GetCachedString(17779); } }
	public static string LanguageEN { get { return ResourceLoader.GetCachedString(16666); } }
	// The version that the site reports, compared with VersaoGame at start.
	public static string DadosURL { get { return siteHttp + "DadosURL"; } }
	// The animator state that hides a button, as BotaoFB plays it on the same object.
	public static string TextoBotoSair { get { return "botaoSai"; } }
	// Names, keys and texts whose value is their own name.
	public static string cacheDataApagar { get { return "cacheDataApagar"; } }
	public static string shaderVersion { get { return "shaderVersion"; } }
	public static string SdkChecaConexao { get { return "SdkChecaConexao"; } }
	// The folders of the rank, friends and photo caches and of the cover and house-ad caches,
	// whose writers check that they exist.
	public static string cache { get { return ResourceLoader.GetCachedString(19255); } }
	public static string cache2 { get { return ResourceLoader.GetCachedString(16440); } }
	/// <summary>
	/// Like the literals above, temp through urlMediaPadApp return their own name rather than a
	/// cached string, so the key or text is that exact spelling.
	/// </summary>
	public static string temp { get { return "temp"; } }
	public static string SwitchBall { get { return "SwitchBall"; } }
	public static string PlayerLevels { get { return "PlayerLevels"; } }
	public static string TextoBTNAvalie { get { return "TextoBTNAvalie"; } }
	public static string TextQtdVideosLow { get { return "TextQtdVideosLow"; } }
	public static string TextScreensLow { get { return "TextScreensLow"; } }
	public static string TextScreensHigh { get { return "TextScreensHigh"; } }
	public static string ScoreUser { get { return "ScoreUser"; } }
	public static string SairSubsTex { get { return "SairSubsTex"; } }
	public static string SairSubsTexEN { get { return "SairSubsTexEN"; } }
	public static string SairSubsTexDados { get { return "SairSubsTexDados"; } }
	public static string SairSubsTexDadosES { get { return "SairSubsTexDadosES"; } }
	public static string SairSubsTexDadosEN { get { return "SairSubsTexDadosEN"; } }
	public static string TextBtnNaoPTBR { get { return "TextBtnNaoPTBR"; } }
	public static string TextBtnNao { get { return "TextBtnNao"; } }
	public static string ConferiaDadosPTBR { get { return "ConferiaDadosPTBR"; } }
	public static string ConferiaDadosES { get { return "ConferiaDadosES"; } }
	public static string ConferiaDados { get { return "ConferiaDados"; } }
	public static string ConferiaDadosPTBRHigh { get { return "ConferiaDadosPTBRHigh"; } }
	public static string ConferiaDadosHighES { get { return "ConferiaDadosHighES"; } }
	public static string ConferiaDadosHigh { get { return "ConferiaDadosHigh"; } }
	public static string TextScreensPTBR { get { return "TextScreensPTBR"; } }
	public static string TextScreensES { get { return "TextScreensES"; } }
	public static string TextScreens { get { return "TextScreens"; } }
	public static string TextScreensPTBRHigh { get { return "TextScreensPTBRHigh"; } }
	public static string urlGPlay { get { return "urlGPlay"; } }
	public static string urlMediaPadApp { get { return "urlMediaPadApp"; } }
}

/// <summary>
/// fixedDpi and targetDpi are read-only, at true and 250; every other value can be set by any
/// caller and stays for the whole process, starting at 1 for dpi, width, height and tela, 177 for
/// aspectRatio and 334.375 by 184.375 for the yt sizes.
/// </summary>
public class ScreenSettings {
	private static bool fixedDpiValue = true;
	private static int targetDpiValue = 250;
	private static float dpiValue = 1f;
	private static int aspectRatioValue = 177;
	private static float ytWidthValue = 334.375f;
	private static float ytHeightValue = 184.375f;
	private static int widthValue = 1;
	private static int heightValue = 1;
	private static float telaValue = 1f;

	public static bool fixedDpi {
		get { return fixedDpiValue; }
	}
	public static int targetDpi {
		get { return targetDpiValue; }
	}
	public static float dpi {
		get { return dpiValue; }
		set { dpiValue = value; }
	}
	public static int aspectRatio {
		get { return aspectRatioValue; }
		set { aspectRatioValue = value; }
	}
	public static float ytWidth {
		get { return ytWidthValue; }
		set { ytWidthValue = value; }
	}
	public static float ytHeight {
		get { return ytHeightValue; }
		set { ytHeightValue = value; }
	}
	public static int width {
		get { return widthValue; }
		set { widthValue = value; }
	}
	public static int height {
		get { return heightValue; }
		set { heightValue = value; }
	}
	public static float tela {
		get { return telaValue; }
		set { telaValue = value; }
	}
}

/// <summary>
/// Linear congruential: each step multiplies the seed by 134775813 and adds 1, wrapping around in
/// C#'s default unchecked arithmetic, and keeps the result as the next seed, so equal seeds give
/// equal sequences.
/// </summary>
class RandomGenerator
{
    private int seed;
    public RandomGenerator(int _seed)
    {
        seed = _seed;
    }
    private int _NextToRandomBits()
    {
        seed = (seed * 134775813) + 1;
        return seed;
    }
    public int NextInt(int min, int max)
    {
        // The remainder takes the seed's sign, which Abs drops, so with min 0 and max above 0 the
        // result runs from 0 to max-1; seed 1 steps to 134775814, and NextInt(0, 10) gives 4. max
        // equal to min throws DivideByZeroException.
        return System.Math.Abs((min + (_NextToRandomBits() % (max - min))));
    }
}
