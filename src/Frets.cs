using UnityEngine;

// A fret of the board: its material colours the sustains of its lane.
public class Frets : MonoBehaviour
{
	public Material cor;
}
