/// <summary>
/// Base of the game's ciphers (DesCipher).
/// </summary>
public class CipherBase
{
}
