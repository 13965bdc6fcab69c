/*
 * Plays sound effects through one AudioSource. A PlayerPrefs flag, on by default and kept across
 * sessions, decides whether clips play at all.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManger : Singleton<AudioManger>{
    AudioSource aSource;
    public AudioSource ASource => aSource;
    public const string isAudioOn = "isAudioOn";

    /// <summary>
    /// The flag is stored as 1 or 0. Any stored value other than 1 reads as off.
    /// </summary>
    public static bool IsAudioOn {
        get => PlayerPrefs.GetInt(isAudioOn, 1) == 1;
        set => PlayerPrefs.SetInt(isAudioOn, value ? 1 : 0);
    }

    protected override void Awake(){
        base.Awake();
        aSource = GetComponent<AudioSource>();
    }
    public void Play(AudioClip aClip){
        if(IsAudioOn){
            aSource.PlayOneShot(aClip);
        }
    }
}
