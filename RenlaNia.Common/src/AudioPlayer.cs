using System;
using UnityEngine;

namespace RenlaNia.Common {
    public static class AudioPlayer {
        private static AudioSource audioSource;

        /// <summary>
        /// Plays the clip once. The AudioSource lives on a GameObject named "AudioPlayer", made on
        /// first use and made again when the old one has been destroyed.
        /// </summary>
        public static void PlaySoundOneShot(AudioClip clip) {
            if (AudioPlayer.audioSource == null) {
                GameObject go = new GameObject("AudioPlayer");
                AudioPlayer.audioSource = go.AddComponent<AudioSource>();
            }
            AudioPlayer.audioSource.PlayOneShot(clip);
        }
    }
}
