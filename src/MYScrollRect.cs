using UnityEngine.UI;

/// <summary>
/// The song list's scroll view: a ScrollRect that tells whether the player is dragging it, so that
/// a drag over a row is not taken for a tap on it.
/// </summary>
public class MYScrollRect : ScrollRect
{
	public bool gfScrollActive;
}
