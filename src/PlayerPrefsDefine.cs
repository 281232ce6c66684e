/// <summary>
/// The suffix that SaveData adds to every key before hashing it, so that its entries differ from
/// the older form (the key alone). It must never change, or every saved value is lost.
/// </summary>
public static class PlayerPrefsDefine
{
	public static string playerPrefix = "playerPrefix";
}
