/// <summary>
/// Scene names, preference keys, language codes and animator states shared by the button scripts
/// (Botao, BotaoD, BotaoDif). Keys and scenes are the ids that the other scripts use for the same
/// key or scene; animator states name themselves.
/// </summary>
public class Valores
{
	public class PalysPrefs
	{
		// The language code that Inicio writes under GameInfo.PrefIdioma.
		public static string Lingua { get { return ResourceLoader.GetCachedString(16874); } }
		// The difficulty that MenuMus and Multiplayer read.
		public static string Dificuldade { get { return ResourceLoader.GetCachedString(17712); } }
	}

	public class Lingua
	{
		public static string Espanhol { get { return GameInfo.LanguageES; } }
		public static string Ingles { get { return GameInfo.LanguageEN; } }
	}

	public class Fases
	{
		// The scene that the song menu leaves to with its back button.
		public static string Menu { get { return ResourceLoader.GetCachedString(17759); } }
		// The song menu, where the game and the calibration return to.
		public static string Musicas { get { return ResourceLoader.GetCachedString(16658); } }
		// The game scene.
		public static string Efeito { get { return ResourceLoader.GetCachedString(17751); } }
	}

	public class Animacoes
	{
		public static string Animator { get { return "Animator"; } }
		public static string PressButton { get { return "PressButton"; } }
		public static string unPressButton { get { return "unPressButton"; } }
		public static string BotaoDificuldade { get { return "BotaoDificuldade"; } }
		public static string BotaoNormal { get { return "BotaoNormal"; } }
	}
}
