/*
 * Holds an audio clip and a volume setting on a GameObject; the volume defaults to 50.
 */
using UnityEngine;

public class AudioData : MonoBehaviour
{
   public AudioClip Clip;

   public int Volume = 50;
}
