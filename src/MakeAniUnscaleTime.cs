/*
 * Plays the Animation component's default clip on real time instead of scaled time, so it still
 * advances when Time.timeScale is zero. Play resets the progress, and each Update adds the real
 * elapsed time, multiplied by the clip state's speed, sets the normalized time and samples the
 * pose. Playback stops after one pass of the clip.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class MakeAniUnscaleTime : MonoBehaviour
{
    private float _lastFrameTime;
    private float _currentTime;
    private float _progressTime;
    public Animation Animation { get; set; }

    public void Awake()
    {
        Animation = GetComponent<Animation>();
        IsPlaying = false;
    }

    private bool isplaying = false;
    public bool IsPlaying
    {
        get { return isplaying; }
        set { isplaying = value; }
    }
    
    /// <summary>
    /// Restarts on enable when the Animation is set to play automatically. Awake has already filled
    /// Animation by this point.
    /// </summary>
    public void OnEnable()
    {
        if(Animation.playAutomatically)
            Play();
    }

    public void Play()
    {
        _progressTime = 0;
        _lastFrameTime = Time.realtimeSinceStartup;
        IsPlaying = true;
    }

    public void Update()
    {
        if (!IsPlaying) return;
        var clip = Animation.clip;
        var animState = Animation[clip.name];
        _currentTime = Time.realtimeSinceStartup;
        var deltaTime = _currentTime - _lastFrameTime;
        _lastFrameTime = _currentTime;
        _progressTime += deltaTime * animState.speed;
        // For example, with speed 1 and a 2 second clip, one real second gives a normalized time
        // of 0.5.
        animState.normalizedTime = _progressTime / clip.length;
        Animation.Sample();

        // Play runs a single pass and does not loop.
        if (_progressTime >= clip.length)
        {
            IsPlaying = false;
        }
    }
}
