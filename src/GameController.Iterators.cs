/*
 * Coroutine steps for GameController, each written out by hand as an IEnumerator state machine
 * that Unity drives by calling MoveNext. Every MoveNext reads State, sets it to -1, and runs the
 * step for the value it read. A step then either puts a wait object in Current and stores the next
 * state, or returns false to end the routine. The routines read and write shared controller
 * fields: the ad flag, the rank arrays, the countdown, the pending message and the socket. The
 * caller must set fields such as Controller or idFB before the first MoveNext, which starts at
 * State 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;

public partial class GameController : MonoBehaviour
{
	private sealed partial class DelayedToggleRoutine : IEnumerator, IDisposable, IEnumerator<object>
	{
		/// <summary>
		/// Controller whose IsAdShowing is written; it must be set before the first MoveNext.
		/// </summary>
		internal GameController bit;
		internal bool IsActive;
		internal object Current;
		internal bool IsDisposed;
		internal int State;

		public bool MoveNext()
		{
			int state = State;
			// Setting State to -1 before the step runs means that if the step throws, the next
			// MoveNext falls through to default and ends the routine.
			State = -1;
			switch (state)
			{
				case 0:
					bit.IsAdShowing = IsActive;
					// The editor check comes after the flag is written, so the flag is still set
					// in the editor, but AndroidUiFlags.Initialize is never reached there.
					if (Application.platform == RuntimePlatform.WindowsEditor)
					{
						return false;
					}
					Current = new WaitForSeconds(0.3f);
					// After Dispose, State stays -1, so the wait already yielded is the last one
					// and the routine ends on the next MoveNext.
					if (!IsDisposed)
					{
						State = 1;
					}
					return true;
				case 1:
					AndroidUiFlags.Initialize(IsActive);
					return false;
				default:
					return false;
			}
		}

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		[System.Diagnostics.DebuggerHidden]
		public void Dispose()
		{
			IsDisposed = true;
			State = -1;
		}

		[System.Diagnostics.DebuggerHidden]
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Waits 0.5 s, then moves one named object to local position (-1, 0, 0) and starts show
	/// animations on three other named objects.
	/// </summary>
	private sealed class ConfigPanelRoutine : IEnumerator, IDisposable, IEnumerator<object>
	{
		internal object Current;
		internal bool IsDisposed;
		internal int State;

		[System.Diagnostics.DebuggerHidden]
		public ConfigPanelRoutine()
		{
		}

		public bool MoveNext()
		{
			int state = State;
			State = -1;
			switch (state)
			{
				case 0:
					Current = new WaitForSeconds(0.5f);
					if (!IsDisposed)
					{
						State = 1;
					}
					return true;
				case 1:
					// Each GameObject.Find result is used without a null check, so all four
					// objects must exist when the wait ends.
					GameObject.Find(ResourceLoader.GetCachedString(21464)).transform.localPosition = new Vector3(-1f, 0f, 0f);
					GameObject.Find(ResourceLoader.GetCachedString(19878)).GetComponent<Animator>().Play("configShow");
					GameObject.Find(ResourceLoader.GetCachedString(19849)).GetComponent<Animator>().Play("configShow");
					GameObject.Find(ResourceLoader.GetCachedString(19885)).GetComponent<Animator>().Play("botaoShow");
					State = -1;
					return false;
				default:
					return false;
			}
		}

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		[System.Diagnostics.DebuggerHidden]
		public void Dispose()
		{
			IsDisposed = true;
			State = -1;
		}

		[System.Diagnostics.DebuggerHidden]
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Flips the score marker sprite through marcaTxtr frames 0,1,2,0,1,2,0 at 0.1 s each, then
	/// shows frame 1 with sound 7, then rests on frame 3. marcaTxtr therefore needs at least four
	/// entries.
	/// </summary>
	private sealed class MarcaAnimationRoutine : IEnumerator, IDisposable, IEnumerator<object>
	{
		internal GameController Controller;
		internal object Current;
		internal bool IsDisposed;
		internal int State;

		[System.Diagnostics.DebuggerHidden]
		public MarcaAnimationRoutine()
		{
		}

		/// <summary>
		/// Shows one frame and yields the 0.1 s wait; next is the state to resume in.
		/// </summary>
		private bool ShowFrame(int frame, int next)
		{
			Controller.ScoreMarkerRenderer.sprite = Controller.marcaTxtr[frame];
			return WaitFrame(next);
		}

		private bool WaitFrame(int next)
		{
			Current = new WaitForSeconds(0.1f);
			if (!IsDisposed)
			{
				State = next;
			}
			return true;
		}

		public bool MoveNext()
		{
			int state = State;
			State = -1;
			switch (state)
			{
				case 0:
					// Only x is changed, to -15; y and z are copied from the current position.
					Controller.TrackTransform.localPosition = new Vector3(-15f, Controller.TrackTransform.localPosition.y, Controller.TrackTransform.localPosition.z);
					return ShowFrame(0, 1);
				case 1:
					return ShowFrame(1, 2);
				case 2:
					return ShowFrame(2, 3);
				case 3:
					// There are eight 0.1 s waits in all, states 0 to 7, so the final sprite
					// appears about 0.8 s after the start.
					return ShowFrame(0, 4);
				case 4:
					return ShowFrame(1, 5);
				case 5:
					return ShowFrame(2, 6);
				case 6:
					return ShowFrame(0, 7);
				case 7:
					Controller.ScoreMarkerRenderer.sprite = Controller.marcaTxtr[1];
					Controller.PlaySound(7);
					return WaitFrame(8);
				case 8:
					Controller.ScoreMarkerRenderer.sprite = Controller.marcaTxtr[3];
					State = -1;
					return false;
				default:
					return false;
			}
		}

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		[System.Diagnostics.DebuggerHidden]
		public void Dispose()
		{
			IsDisposed = true;
			State = -1;
		}

		[System.Diagnostics.DebuggerHidden]
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Every 0.8 s, ranks the players by mpRankScores and animates their rows into place. It stops
	/// once mpRetryCount is the same as on the previous pass.
	/// </summary>
	private sealed class RefreshRankingRoutine : IEnumerator, IDisposable, IEnumerator<object>
	{
		/// <summary>
		/// mpRetryCount seen on the previous pass. It starts at 99, so if mpRetryCount is 99 at the
		/// start, the routine ends at once and clears isMpSearching.
		/// </summary>
		internal int LastValue;
		/// <summary>
		/// Pairs of [player index, score], one for each of maxRankRows rows.
		/// </summary>
		internal int[][] Ranking;
		internal GameController Controller;
		internal object Current;
		internal bool IsDisposed;
		internal int State;
		/// <summary>
		/// Static and built on first use, so every instance shares one delegate for CompareByScore.
		/// </summary>
		private static Comparison<int[]> SortComparer;

		[System.Diagnostics.DebuggerHidden]
		public RefreshRankingRoutine()
		{
		}

		public bool MoveNext()
		{
			int state = State;
			State = -1;
			switch (state)
			{
				case 0:
					Controller.isMpSearching = true;
					LastValue = 99;
					break;
				case 1:
					break;
				default:
					return false;
			}
			// No change in mpRetryCount since the last pass ends the loop and clears the searching
			// flag that state 0 set.
			if (Controller.mpRetryCount == LastValue)
			{
				Controller.isMpSearching = false;
				State = -1;
				return false;
			}
			LastValue = Controller.mpRetryCount;
			Ranking = new int[Controller.maxRankRows][];
			for (int b = 0; b < Controller.maxRankRows; b++)
			{
				Ranking[b] = new int[] { b, Controller.mpRankScores[b] };
			}
			if (SortComparer == null)
			{
				SortComparer = new Comparison<int[]>(CompareByScore);
			}
			Array.Sort<int[]>(Ranking, SortComparer);
			// Reversing after the sort gives the opposite of CompareByScore order; position c in
			// the result is the rank shown as c + 1.
			Array.Reverse(Ranking);
			for (int c = 0; c < Ranking.Length; c++)
			{
				// On the first pass mpRankTable is null, so every row with a rect is moved. Later
				// passes move only rows whose occupant at position c has changed since the
				// previous table.
				if (Controller.mpRankTable == null)
				{
					if (Controller.mpPlayerRects[Ranking[c][0]] != null)
					{
						// Rows are 118 units apart, counting down from y = 318: c = 0 gives 318, c
						// = 2 gives 82.
						Controller.mpPlayerRects[Ranking[c][0]].DOAnchorPos3D(new Vector3(620f, (float)(318 - c * 118), 0f), 0.8f, false);
						// localRank is compared as localRank - 1 against the 0-based player index.
						if (Ranking[c][0] == Controller.localRank - 1)
						{
							Controller.mpRankTitle.text = string.Concat(c + 1, ResourceLoader.GetCachedString(19201), Controller.loadedCount);
						}
					}
				}
				else if (Controller.mpRankTable[c][0] != Ranking[c][0] && Controller.mpPlayerRects[Ranking[c][0]] != null)
				{
					Controller.mpPlayerRects[Ranking[c][0]].DOAnchorPos3D(new Vector3(620f, (float)(318 - c * 118), 0f), 0.8f, false);
					if (Ranking[c][0] == Controller.localRank - 1)
					{
						// The bottom panel follows the local player's row. With loadedCount = 10,
						// c = 5 gives -426.5 + 3*118 = -72.5; c = 8 is not below 7, so it gives
						// -426.5 + 6*118 = 281.5.
						if (c < 3)
						{
							Controller.bottomPanel.DOAnchorPos3D(new Vector3(-664f, -426.5f, 0f), 0.8f, false);
						}
						else if (c < Controller.loadedCount - 3)
						{
							Controller.bottomPanel.DOAnchorPos3D(new Vector3(-664f, -426.5f + (c - 2) * 118, 0f), 0.8f, false);
						}
						else
						{
							Controller.bottomPanel.DOAnchorPos3D(new Vector3(-664f, -426.5f + (Controller.loadedCount - 4) * 118, 0f), 0.8f, false);
						}
						Controller.mpRankTitle.text = string.Concat(c + 1, ResourceLoader.GetCachedString(19201), Controller.loadedCount);
					}
				}
			}
			// The new array becomes the baseline for the next pass's change check.
			Controller.mpRankTable = Ranking;
			Current = new WaitForSeconds(0.8f);
			if (!IsDisposed)
			{
				State = 1;
			}
			return true;
		}

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		[System.Diagnostics.DebuggerHidden]
		public void Dispose()
		{
			IsDisposed = true;
			State = -1;
		}

		[System.Diagnostics.DebuggerHidden]
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Counts Controller.countdown down once a second while pendingMessage holds one of two values,
	/// writing the number into a language-specific label. At zero it sends the socket event that
	/// matches the message and ends.
	/// </summary>
	private sealed class CountdownIterator : IEnumerator, IDisposable, IEnumerator<object>
	{
		internal GameController Controller;
		internal object Current;
		internal bool IsDisposed;
		internal int State;

		[System.Diagnostics.DebuggerHidden]
		public CountdownIterator()
		{
		}

		public bool MoveNext()
		{
			int state = State;
			State = -1;
			switch (state)
			{
				case 0:
				// State 2 resumes the loop after each 1 s wait; state 1 resumes only after the
				// winner branch.
				case 2:
					break;
				case 1:
					Controller.FadeController.BeginLoadLevel(ResourceLoader.GetCachedString(17648));
					return false;
				default:
					return false;
			}
			// The count is checked before it is decremented. Starting at 3, the label shows 2, 1,
			// then 0, and the event is sent on the fourth pass.
			if (Controller.countdown <= 0)
			{
				Controller.countdownStarted = false;
				if (Controller.pendingMessage == ResourceLoader.GetCachedString(20711))
				{
					Controller.mpSocket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(20614), string.Empty, string.Empty, string.Empty, string.Empty);
				}
				else if (Controller.pendingMessage == ResourceLoader.GetCachedString(19522))
				{
					Controller.mpSocket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(21959), string.Empty, string.Empty, string.Empty, string.Empty);
				}
				State = -1;
				return false;
			}
			// An empty pendingMessage ends the routine without touching countdown or
			// countdownStarted.
			if (Controller.pendingMessage == string.Empty)
			{
				return false;
			}
			// The decrement also happens when pendingMessage matches neither value; in that case
			// only the 1 s wait follows.
			Controller.countdown = Controller.countdown - 1;
			if (Controller.pendingMessage == ResourceLoader.GetCachedString(20711) || Controller.pendingMessage == ResourceLoader.GetCachedString(19522))
			{
				// A winner sends one event, then after 0.5 s state 1 starts a level load through
				// FadeController. No label is updated, and the countdown loop does not resume.
				if (Controller.isMpWinner)
				{
					Controller.mpSocket.SendEvent(ResourceLoader.GetCachedString(20503), ResourceLoader.GetCachedString(19004), string.Empty, string.Empty, string.Empty, string.Empty);
					Current = new WaitForSeconds(0.5f);
					if (!IsDisposed)
					{
						State = 1;
					}
					return true;
				}
				if (Controller.pendingMessage == ResourceLoader.GetCachedString(20711))
				{
					// The label is looked up by name on each pass and is skipped when it is not
					// found.
					if (GameObject.Find(ResourceLoader.GetCachedString(21791)) != null)
					{
						if (Controller.languageCode == "PT")
						{
							GameObject.Find(ResourceLoader.GetCachedString(21791)).GetComponent<GUIText>().text = string.Concat(ResourceLoader.GetCachedString(21782), Controller.countdown);
						}
						else if (Controller.languageCode == ResourceLoader.GetCachedString(17779))
						{
							GameObject.Find(ResourceLoader.GetCachedString(21791)).GetComponent<GUIText>().text = string.Concat(ResourceLoader.GetCachedString(21998), Controller.countdown);
						}
						else
						{
							GameObject.Find(ResourceLoader.GetCachedString(21791)).GetComponent<GUIText>().text = string.Concat(ResourceLoader.GetCachedString(22009), Controller.countdown);
						}
					}
				}
				else if (Controller.pendingMessage == ResourceLoader.GetCachedString(19522) && GameObject.Find(ResourceLoader.GetCachedString(20799)) != null)
				{
					if (Controller.languageCode == "PT")
					{
						GameObject.Find(ResourceLoader.GetCachedString(20799)).GetComponent<Text>().text = string.Concat(ResourceLoader.GetCachedString(22014), Controller.countdown);
					}
					else if (Controller.languageCode == ResourceLoader.GetCachedString(17779))
					{
						GameObject.Find(ResourceLoader.GetCachedString(20799)).GetComponent<Text>().text = string.Concat(ResourceLoader.GetCachedString(22014), Controller.countdown);
					}
					else
					{
						GameObject.Find(ResourceLoader.GetCachedString(20799)).GetComponent<Text>().text = string.Concat(ResourceLoader.GetCachedString(21963), Controller.countdown);
					}
				}
			}
			Current = new WaitForSeconds(1f);
			if (!IsDisposed)
			{
				State = 2;
			}
			return true;
		}

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		[System.Diagnostics.DebuggerHidden]
		public void Dispose()
		{
			IsDisposed = true;
			State = -1;
		}

		[System.Diagnostics.DebuggerHidden]
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Puts a player's photo, keyed by idFB, onto a named RawImage. It uses the memory cache first,
	/// then a download, then a copy saved on disk, and falls back to Controller.mpFoto.
	/// </summary>
	private sealed class AvatarIterator : IEnumerator, IDisposable, IEnumerator<object>
	{
		internal int Phase;
		internal string PhotoDirectory;
		internal string idFB;
		internal string FileExtension;
		internal WWW Download;
		internal WWW CachedDownload;
		internal bool IsPlayerPhoto;
		internal string TargetName;
		internal GameController Controller;
		internal object Current;
		internal bool IsDisposed;
		internal int State;

		[System.Diagnostics.DebuggerHidden]
		public AvatarIterator()
		{
		}

		public bool MoveNext()
		{
			int state = State;
			State = -1;
			switch (state)
			{
				case 0:
					Phase = 0;
					// The same PhotoDirectory + idFB + suffix path is used both to write the
					// downloaded bytes and to read them back later.
					PhotoDirectory = Application.persistentDataPath + ResourceLoader.GetCachedString(19255);
					if (GameStatus.GetCachedTexture(idFB) != null)
					{
						ShowPhoto();
						return false;
					}
					FileExtension = ResourceLoader.GetCachedString(21977);
					// The URL is textKey, then a fixed part, idFB, another fixed part and
					// FileExtension.
					Download = new WWW(Controller.textKey + ResourceLoader.GetCachedString(21983) + idFB + ResourceLoader.GetCachedString(21924) + FileExtension);
					break;
				case 1:
					break;
				case 2:
					return WaitCachedDownload();
				default:
					return false;
			}
			// State 1 re-enters here on each frame until the download finishes.
			if (!Download.isDone)
			{
				return WaitNextFrame(1);
			}
			// On success, the texture goes into the memory cache and the raw bytes are written to
			// disk for later failures to fall back on.
			if (string.IsNullOrEmpty(Download.error))
			{
				GameStatus.CacheTexture(idFB, Download.texture);
				File.WriteAllBytes(PhotoDirectory + idFB + ResourceLoader.GetCachedString(21941), Download.bytes);
			}
			else if (File.Exists(PhotoDirectory + idFB + ResourceLoader.GetCachedString(21941)))
			{
				CachedDownload = new WWW(ResourceLoader.GetCachedString(16434) + PhotoDirectory + idFB + ResourceLoader.GetCachedString(21941));
				return WaitCachedDownload();
			}
			ShowPhoto();
			return false;
		}

		/// <summary>
		/// Polls the local-file load each frame through state 2, then caches its texture and shows
		/// it.
		/// </summary>
		private bool WaitCachedDownload()
		{
			if (!CachedDownload.isDone)
			{
				return WaitNextFrame(2);
			}
			GameStatus.CacheTexture(idFB, CachedDownload.texture);
			ShowPhoto();
			return false;
		}

		/// <summary>
		/// A null Current makes Unity resume the coroutine on the next frame.
		/// </summary>
		private bool WaitNextFrame(int next)
		{
			Current = null;
			if (!IsDisposed)
			{
				State = next;
			}
			return true;
		}

		private void ShowPhoto()
		{
			// IsPlayerPhoto chooses between two name patterns built around TargetName. If no
			// object matches, nothing is shown.
			if (!IsPlayerPhoto)
			{
				if (GameObject.Find(ResourceLoader.GetCachedString(22381) + TargetName + ResourceLoader.GetCachedString(21896)) != null)
				{
					Texture b = GameStatus.GetCachedTexture(idFB);
					if (b == null)
					{
						b = Controller.mpFoto;
					}
					GameObject.Find(ResourceLoader.GetCachedString(22381) + TargetName + ResourceLoader.GetCachedString(21896)).GetComponent<RawImage>().texture = b;
				}
			}
			else if (GameObject.Find(ResourceLoader.GetCachedString(22310) + TargetName + ResourceLoader.GetCachedString(21889)) != null)
			{
				Texture c = GameStatus.GetCachedTexture(idFB);
				if (c == null)
				{
					c = Controller.mpFoto;
				}
				GameObject.Find(ResourceLoader.GetCachedString(22310) + TargetName + ResourceLoader.GetCachedString(21889)).GetComponent<RawImage>().texture = c;
			}
			State = -1;
		}

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get { return Current; }
		}

		[System.Diagnostics.DebuggerHidden]
		public void Dispose()
		{
			IsDisposed = true;
			State = -1;
		}

		[System.Diagnostics.DebuggerHidden]
		public void Reset()
		{
			throw new NotSupportedException();
		}
	}
}
