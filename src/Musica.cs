/*
 * Runs a song clock for one object, driven either by an AudioSource clip or by a ytPlayer
 * component (source 3), and hands out times snapped to 1/48 s steps. StartPlayback sets an
 * optional lead-in and starts loadMusicaOn, which fills the clip or loads a video depending on the
 * source. FixedUpdate then counts through the lead-in, starts playback once ready, detects the end
 * and calls updateMusic. updateMusic steers currentTimeAux toward the real position and derives
 * currentTime from it with a stored percentage correction. The playing, musicEnded and offsetTimer
 * fields are shared with the public stop, pause and resume calls, and OnAudioFilterRead rewrites
 * the channels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Musica : MonoBehaviour {
    private bool playing;
    /// <summary>
    /// Smoothed estimate of the playback position in seconds, before the syncPercent scaling;
    /// GetSyncTime returns it.
    /// </summary>
    private float currentTimeAux;
    /// <summary>
    /// Time shown by GetDisplayTime: negative during the lead-in, otherwise currentTimeAux scaled
    /// by syncPercent.
    /// </summary>
    private float currentTime;
    private float timeStep;
    private string dataPath;
    /// <summary>
    /// Percentage by which currentTime runs ahead of currentTimeAux, set as a stored offset divided
    /// by duration; for example 0.5 s over a 200 s clip gives 0.25.
    /// </summary>
    private float syncPercent;
    private bool musicEnded;
    /// <summary>
    /// Lead-in in seconds (zero or below -1.5); offsetTimer counts up from it, and the source
    /// starts only once the timer reaches zero, or ytSincro for video.
    /// </summary>
    private float initialOffset;
    private float offsetTimer;
    /// <summary>
    /// When set, OnAudioFilterRead rewrites the samples; mixChannels then chooses summing over
    /// copying.
    /// </summary>
    private bool channelFilter;
    private bool mixChannels;
    private int musicSource;
    private ytPlayer player;
    private bool ytActive;

    public bool pauseForcado;

    public bool songLoaded;

    /// <summary>
    /// Video time that last triggered steering, so that repeated readings of the same coarse value
    /// are not treated as new.
    /// </summary>
    private float lastVideoTime;

    /// <summary>
    /// When true, the video starts without waiting for offsetTimer to reach ytSincro.
    /// </summary>
    public bool ytImediato;

    /// <summary>
    /// Seconds added to the video time whenever it is compared with the clock; it also serves as
    /// the lead-in threshold for video.
    /// </summary>
    public float ytSincro;



    void Start() {
        // 48 steps per second; resolution uses this, so 0.03 s floors to 0.0208 s.
        timeStep = 1.0f / 48.0f;
        // May still be null here; the video branch of loadMusicaOn polls until the component
        // appears.
        player = GetComponent<ytPlayer>();
    }



    public void StartPlayback(int id, int source, float translation) {
        initialOffset = translation;
        offsetTimer = translation;
        // Offsets above -1.5 s are dropped: -1.0 starts at once, while -2.0 gives a 2 s lead-in
        // with currentTime starting at -2.
        if (initialOffset > -1.5f)
        {
            initialOffset = 0;
            offsetTimer = 0;
        }
        currentTime = initialOffset;
        // playing is not set here; nothing advances until Resume is called.
        StartCoroutine(loadMusicaOn(id, source));
    }



    public void Resume() {
        playing = true;
    }



    public void StopPlayback() {
        // The source is stopped only if it may be running: after the end it was already stopped,
        // and during the lead-in it was never started.
        if (!musicEnded && offsetTimer >= 0)
        {
            if (musicSource != 3)
            {
                GetComponent<AudioSource>().Stop();
            }
            else
                player.StopPlayback();
        }
        // Rewinds both clocks to the lead-in, so the next Resume replays from the initial offset.
        currentTimeAux = 0;
        currentTime = initialOffset;
        offsetTimer = initialOffset;
        playing = false;
        musicEnded = false;
    }



    /// <summary>
    /// Clears only the flags and keeps both clocks where they are.
    /// </summary>
    public void ClearFlags() {
        playing = false;
        musicEnded = false;
    }



    public void PausePlayback() {
        if (offsetTimer >= 0)
        {
            if (musicSource != 3)
            {
                GetComponent<AudioSource>().Pause();
            }
            else
                player.SuspendPlayback();
        }
        // With playing false, FixedUpdate stops advancing; after Resume, the start check in
        // FixedUpdate calls Play again.
        playing = false;
    }



    /// <summary>
    /// Runs on the audio thread over interleaved frames. Without mixing, the first channel takes
    /// the second's sample; with mixing, both get the sum, so L=0.2 and R=0.3 become 0.5 and 0.5.
    /// </summary>
    private void OnAudioFilterRead(float[] data, int channels) {
        if (channelFilter)
        {
            for (int i = 0; i + 1 < data.Length; i += channels)
            {
                if (!mixChannels)
                {
                    data[i] = data[i + 1];
                }

                else
                {
                    data[i] = data[i] + data[i + 1];
                    data[i + 1] = data[i];
                }
            }
        }
    }



    /// <summary>
    /// Every clock step uses Time.deltaTime, which inside FixedUpdate is the fixed step.
    /// </summary>
    void FixedUpdate() {
        if (musicSource != 3)
        {
            if (playing)
            {
                if (offsetTimer >= 0)
                {
                    if (GetComponent<AudioSource>().clip != null)
                    {
                        // The end counts as 0.2 s before the clip length; musicEnded then stops
                        // further restarts, and updateMusic free-runs the clock.
                        if (!musicEnded && GetComponent<AudioSource>().time >= GetComponent<AudioSource>().clip.length - 0.2f)
                        {
                            GetComponent<AudioSource>().Stop();
                            musicEnded = true;
                        }

                        // Playback is started lazily once the clip reports Loaded. This covers the
                        // first frame after the lead-in and resumption after PausePlayback.
                        if (!GetComponent<AudioSource>().isPlaying && GetComponent<AudioSource>().clip.loadState == AudioDataLoadState.Loaded && !musicEnded)
                        {
                            GetComponent<AudioSource>().Play();
                            GetComponent<AudioSource>().loop = false;
                            SetVolume(1);
                        }

                        // Parsed as (isPlaying && Loaded) || musicEnded, so the clock keeps
                        // advancing after the end.
                        if (GetComponent<AudioSource>().isPlaying && GetComponent<AudioSource>().clip.loadState == AudioDataLoadState.Loaded || musicEnded)
                        {
                            updateMusic();
                        }
                    }
                }

                else
                {
                    // Lead-in: currentTime follows the negative timer, and once the timer reaches
                    // zero the clip branch takes over on the next step.
                    offsetTimer += Time.deltaTime;
                    currentTime = offsetTimer;
                }

            }
        }



        else if (ytActive)
        {
            // Runs only on the step where the player first reports loaded; player.reserva chooses
            // which stored settings apply, and syncPercent changes only when the stored value's
            // magnitude exceeds 0.005.
            if (!songLoaded && player.songLoaded)
            {
                if (!player.reserva)
                {
                    if (Mathf.Abs(SaveData.GetFloat(ResourceLoader.GetCachedString(25651))) > 0.005f)
                    {
                        syncPercent = SaveData.GetFloat(ResourceLoader.GetCachedString(25651)) * 100 / player.GetDuration();
                    }
                    ytSincro = SaveData.GetFloat(ResourceLoader.GetCachedString(25644));
                }

                else
                {
                    if (Mathf.Abs(SaveData.GetFloat(ResourceLoader.GetCachedString(25839))) > 0.005f)
                    {
                        syncPercent = SaveData.GetFloat(ResourceLoader.GetCachedString(25839)) * 100 / player.GetDuration();
                    }
                    ytSincro = SaveData.GetFloat(ResourceLoader.GetCachedString(25606));
                }

            }
            // Latches the player's state so the block above fires once per load.
            songLoaded = player.songLoaded;


            if (playing)
            {
                if (offsetTimer >= ytSincro || ytImediato)
                {
                    // Reaching the video duration ends playback, and musicEnded keeps
                    // StartPlayback from being called again.
                    if (!musicEnded && player.GetVideoTime() >= player.GetDuration())
                    {
                        player.StopPlayback();
                        musicEnded = true;
                    }
                    else
                    {
                        if (!player.IsPlaying() && !musicEnded)
                            player.StartPlayback();
                    }

                    // A forced pause from the player is consumed once: it is cleared there,
                    // mirrored here, and the clock stops.
                    if (player.pauseForcado)
                    {
                        player.pauseForcado = false;
                        pauseForcado = true;
                        playing = false;
                    }

                    // Until the video reports a positive time, the clock free-runs from its
                    // current value.
                    if (player.IsPlaying() && player.GetVideoTime() > 0 || musicEnded)
                    {
                        updateMusic();
                    }
                    else
                    {
                        currentTime += Time.deltaTime;
                        currentTimeAux = currentTime;
                    }
                }
                else
                {
                    offsetTimer += Time.deltaTime;
                    currentTime = offsetTimer;
                    currentTimeAux = currentTime;
                }
            }

            else
            {
                // While paused, any forced pause the player raises is discarded.
                player.pauseForcado = false;
            }
        }
    }



    public float GetDisplayTime() {
        return resolution(currentTime);
    }



    public float GetSyncTime() {
        return resolution(currentTimeAux);
    }



    /// <summary>
    /// Raw position from the sample count, without smoothing or syncPercent; it needs a clip.
    /// </summary>
    public float GetPlaybackTime() {
        return resolution(GetComponent<AudioSource>().timeSamples / (float)GetComponent<AudioSource>().clip.frequency);
    }



    /// <summary>
    /// For audio, dt is added to the current time and ignored if the result would land within 1 s
    /// of the end; for video it is passed to SeekTo unchanged.
    /// </summary>
    public void Seek(float dt) {
        if (musicSource != 3)
        {
            if (GetComponent<AudioSource>().time + dt < GetComponent<AudioSource>().clip.length - 1)
                GetComponent<AudioSource>().time += dt;
        }
        else
        {
            if(musicSource == 3)
                player.SeekTo(dt);
        }
    }



    /// <summary>
    /// Steers currentTimeAux by its gap to the real position, where the gap is positive when the
    /// clock is ahead. Above 0.08 s it snaps; from 0.02 to 0.08 it runs at half speed; within ±0.02
    /// at normal speed; from -0.06 to -0.02 at double speed; below -0.06 it snaps. With a 0.02 s
    /// step and a 0.05 s lead, it gains 0.01 while the audio gains 0.02.
    /// </summary>
    private void updateMusic() {
        if (!musicEnded)
        {
            if (musicSource != 3)
            {
                // Zero samples means the source has no position yet, so both clocks stay as they
                // are.
                if (GetComponent<AudioSource>().timeSamples > 0)
                {
                    if (currentTimeDif() > 0.08f)
                    {
                        currentTimeAux = GetComponent<AudioSource>().timeSamples / (float)(GetComponent<AudioSource>().clip.frequency);
                    }
                    else if (currentTimeDif() > 0.020f)
                    {
                        currentTimeAux += Time.deltaTime / 2;
                    }
                    else if (currentTimeDif() > 0.0f)
                    {
                        currentTimeAux += Time.deltaTime;
                    }
                    else if (currentTimeDif() > -0.020f)
                    {
                        currentTimeAux += Time.deltaTime;
                    }
                    else if (currentTimeDif() > -0.040f - 0.020f)
                    {
                        currentTimeAux += Time.deltaTime * 2;
                    }
                    else
                    {
                        currentTimeAux = GetComponent<AudioSource>().timeSamples / (float)(GetComponent<AudioSource>().clip.frequency);
                    }

                    // Scales the time: with syncPercent 0.25, an estimate of 100 s gives
                    // currentTime 100.25.
                    if (Mathf.Abs(syncPercent) > 0.005f)
                    {
                        currentTime = currentTimeAux + currentTimeAux * syncPercent / 100;
                    }
                    else
                    {
                        currentTime = currentTimeAux;
                    }
                }
            }
            else
            {
                if (player.GetVideoTime() > 0)
                {
                    // The video time updates in coarse jumps. Steering is applied only when a new
                    // value arrives; otherwise the clock free-runs on the step time. The snap
                    // thresholds here are wider (±0.6 s) than for audio.
                    if (Mathf.Abs(player.GetVideoTime() - lastVideoTime) > 0.005f)
                    {
                        lastVideoTime = player.GetVideoTime();
                        if (currentTimeDif() > 0.6f)
                        {
                            currentTimeAux = player.GetVideoTime() + ytSincro;
                        }
                        else if (currentTimeDif() > 0.020f)
                        {
                            currentTimeAux += Time.deltaTime / 2;
                        }
                        else if (currentTimeDif() > 0.0f)
                        {
                            currentTimeAux += Time.deltaTime;
                        }
                        else if (currentTimeDif() > -0.020f)
                        {
                            currentTimeAux += Time.deltaTime;
                        }
                        else if (currentTimeDif() > -0.040f - 0.020f)
                        {
                            currentTimeAux += Time.deltaTime * 2;
                        }
                        else if (currentTimeDif() > -0.6f)
                        {
                            currentTimeAux += Time.deltaTime * 2;
                        }
                        else
                        {
                            currentTimeAux = player.GetVideoTime() + ytSincro;
                        }
                    }
                    else
                    {
                        // No new video time: the clock advances by one step.
                        currentTimeAux += Time.deltaTime;
                    }



                    if (Mathf.Abs(syncPercent) > 0.005f)
                    {
                        currentTime = currentTimeAux + currentTimeAux * syncPercent / 100;
                    }
                    else
                    {
                        currentTime = currentTimeAux;
                    }
                }
            }

        }
        else
        {
            // After the end, both clocks free-run together and currentTime is no longer scaled.
            currentTimeAux += Time.deltaTime;
            currentTime = currentTimeAux;
        }


    }



    private float resolution(float value) {
        // Floors to a whole step, so with timeStep 1/48 a value of 0.05 gives 2/48 ≈ 0.0417.
        return Mathf.Floor((value) / timeStep) * timeStep;
    }



    /// <summary>
    /// Returns 0 in the last 3 s of the clip or 6 s of the video, so near the end steering runs at
    /// normal speed and never snaps.
    /// </summary>
    private float currentTimeDif() {
        if (musicSource != 3)
        {
            if (currentTimeAux > GetComponent<AudioSource>().clip.length - 3)
            {
                return 0;
            }

            return currentTimeAux - GetComponent<AudioSource>().timeSamples / (float)GetComponent<AudioSource>().clip.frequency;
        }
        else
        {
            if (currentTimeAux > player.GetDuration() - 6)
            {
                return 0;
            }


            return currentTimeAux - (player.GetVideoTime() + ytSincro);
        }
    }



    /// <summary>
    /// Snaps the estimate straight to the sample position of the clip.
    /// </summary>
    private void ForceTimeCorrection() {
        currentTimeAux = GetComponent<AudioSource>().timeSamples / (float)GetComponent<AudioSource>().clip.frequency;
    }



    /// <summary>
    /// With the channel filter on, this switches between summing and copying; without it, it sets
    /// the volume to 1 or 0.5.
    /// </summary>
    public void SetMonoOutput(bool value) {
        if (value)
        {
            if (channelFilter)
            {
                mixChannels = true;
            }
            else
            {
                SetVolume(1);
            }
        }
        else
        {
            if (channelFilter)
            {
                mixChannels = false;
            }
            else
            {
                SetVolume(0.5f);
            }
        }


    }



    public void SetVolume(float value) {
        GetComponent<AudioSource>().volume = value;
    }



    public float GetVolume() {
        return GetComponent<AudioSource>().volume;
    }



    /// <summary>
    /// These pass-throughs read or call the player directly, so it must already have been found.
    /// </summary>
    public void SetVideoVisible(bool value) {
        player.ApplyVisibility(value);
    }



    public float GetBuffer() {
        return player.buffer;
    }



    public float GetLoadProgress() {
        return player.sLoad;
    }



    public bool HasVideoError() {
        return player.errorVideo;
    }



    public float GetVideoDuration() {
        return player.GetDuration();
    }



    public void CloseVideo() {
        player.ReloadScript();
    }



    /// <summary>
    /// Pauses only the AudioSource and leaves playing set, so on return FixedUpdate restarts the
    /// paused clip through its start check.
    /// </summary>
    private void OnApplicationPause() {
        if (musicSource != 3)
        {
            GetComponent<AudioSource>().Pause();
        }
    }



    /// <summary>
    /// Source numbers, other than 3, are compared with integers parsed from cached strings. After a
    /// load failure the error is only logged, and the previous clip stays assigned.
    /// </summary>
    IEnumerator loadMusicaOn(int id, int source) {
        string mp3;
        musicSource = source;

        switch (source)
        {
            case int bundled when bundled == int.Parse(ResourceLoader.GetCachedString(19004)):
                // Built-in clip loaded from Resources by a prefix plus the id; the channel filter
                // is on.
                GetComponent<AudioSource>().clip = Resources.Load(ResourceLoader.GetCachedString(2352) + id) as AudioClip;
                channelFilter = true;
                break;

            case int stored when stored == int.Parse(ResourceLoader.GetCachedString(19206)) || stored == int.Parse(ResourceLoader.GetCachedString(23624)):
                // The file name comes from a hashed key built from the id, and the file is read
                // through a request to a path under persistentDataPath.
                mp3 = SaveData.HashKey(ResourceLoader.GetCachedString(17664) + id);
                string urlMp3 = ResourceLoader.GetCachedString(17787) + Application.persistentDataPath + ResourceLoader.GetCachedString(17691) + mp3 + ResourceLoader.GetCachedString(16449);
                using (var uwr = UnityWebRequestMultimedia.GetAudioClip(urlMp3, AudioType.MPEG))
                {
                    yield return uwr.SendWebRequest();
                    if (uwr.isNetworkError || uwr.isHttpError)
                    {
                        Debug.Log(uwr.error);
                    }
                    else
                    {
                        ((DownloadHandlerAudioClip)uwr.downloadHandler).compressed = true;
                        GetComponent<AudioSource>().clip = DownloadHandlerAudioClip.GetContent(uwr);

                    }
                    // Of the two stored sources, only the first uses the channel filter.
                    if (source == int.Parse(ResourceLoader.GetCachedString(19206)))
                    {
                        channelFilter = true;
                    }
                    else
                    {
                        channelFilter = false;
                    }
                }
                break;

            case int own when own == int.Parse(ResourceLoader.GetCachedString(20705)):
                // The storage path, with one substring removed, is joined to a file name read from
                // saved settings.
                dataPath = StoragePathResolver.ResolveStoragePath();
                dataPath = dataPath.Replace(ResourceLoader.GetCachedString(21585), string.Empty);
                mp3 = SaveData.GetString(ResourceLoader.GetCachedString(25907));

                string url = ResourceLoader.GetCachedString(17787) + dataPath + ResourceLoader.GetCachedString(26422) + mp3;
                using (var uwr = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG))
                {
                    yield return uwr.SendWebRequest();
                    if (uwr.isNetworkError || uwr.isHttpError)
                    {
                        Debug.Log(uwr.error);
                    }
                    else
                    {
                        ((DownloadHandlerAudioClip)uwr.downloadHandler).compressed = true;
                        GetComponent<AudioSource>().clip = DownloadHandlerAudioClip.GetContent(uwr);
                    }

                    channelFilter = false;
                }
                break;

            case 3:     //YTPLAYER
                // Waits one frame at a time until the component exists and reports ready, and only
                // then loads the video.
                while (player == null)
                {
                    yield return null;
                    player = GetComponent<ytPlayer>();
                }

                while (!player.IsPlayerReady())
                {
                    yield return null;
                }

                ytActive = true;
                // Loads the video with stored settings and reads ytSincro; the syncPercent
                // settings are read later in FixedUpdate.
                player.LoadVideo(SaveData.GetString(ResourceLoader.GetCachedString(25682)), SaveData.GetInt(ResourceLoader.GetCachedString(25657)), SaveData.GetString(ResourceLoader.GetCachedString(25613)), SaveData.GetInt(ResourceLoader.GetCachedString(25618)));
                ytSincro = SaveData.GetFloat(ResourceLoader.GetCachedString(25644));
                break;
        }

        // Audio sources default to mixing and take syncPercent as a stored offset in seconds over
        // the clip length; a clip must be assigned by this point.
        if (source != 3)
        {
            GetComponent<AudioSource>().loop = false;
            mixChannels = true;
            syncPercent = SaveData.GetFloat(ResourceLoader.GetCachedString(23677)) * 100 / GetComponent<AudioSource>().clip.length;
        }
    }
}
