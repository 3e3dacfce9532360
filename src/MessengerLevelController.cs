/*
 * Connects a PlayableDirector to the Messenger event bus. It listens for Play and
 * SetPlayableAsset, and its public methods rebroadcast step, sound, cut-scene, pause, resume and
 * interaction events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class MessengerLevelController : MonoBehaviour
{
    public PlayableDirector playableDirector;
    public List<PlayableAsset> playableAssetList = new List<PlayableAsset>();
    // Start is called before the first frame update
    void Start()
    {
        // Listeners are added in Start and removed in OnDestroy, so broadcasts sent before this
        // Start runs are not handled here.
        Messenger<int>.AddListener("SetPlayableAsset",SetPlayableAsset);
        Messenger.AddListener("Play",Play);
    }

    private void OnDestroy()
    {
        Messenger<int>.RemoveListener("SetPlayableAsset",SetPlayableAsset);
        Messenger.RemoveListener("Play",Play);
    }

    public void StepStart()
    {
        Debug.Log("step start");
        Messenger.Broadcast("StepStart");
    }

    public void StepFinish()
    {
        Messenger.Broadcast("StepFinish");
    }

    public void SetPlayableAsset(int i)
    {
        // i indexes playableAssetList directly. LevelOneOpen broadcasts 0, which selects the first
        // asset and starts it at once.
        playableDirector.playableAsset = playableAssetList[i];
        playableDirector.Play();
    }

    public void PlaySound(string name)
    {
        Messenger<string>.Broadcast("PlaySound",name);
    }

    public void PlayLangSound(string name)
    {
        Messenger<string>.Broadcast("PlayLangSound",name);
    }

    public void CutScene(string param)
    {
        Messenger<string>.Broadcast("CutScene",param);
    }

    public void Play()
    {
        playableDirector.Play();
    }

    public void NotifyPause()
    {
        Messenger.Broadcast("Pause");
    }

    public void NotifyResume()
    {
        Messenger.Broadcast("Resume");
    }

    public void NotifyInteraction()
    {
        Messenger.Broadcast("Interaction");
    }
}
