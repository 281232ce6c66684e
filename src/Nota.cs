/*
 * Holds per-note counters and status values as public fields, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
public class Nota : MonoBehaviour {

	public int qNota = 0;
	public int acertada = 0;
	public int acertRastro = 0;
	public float				rastroAnt;
	public int rastroQtd = 0;
	public int notaSP = 0;
	public int notaSPab = 0;
	public int notaSPseq = 0;
	public int status = 0;
}
