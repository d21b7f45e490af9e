/*
 * Plays named sound effects, using one AudioSource per name kept as a child of this singleton. The
 * clip is loaded from Resources under "Sound/" the first time a name is played. Volume is scaled
 * by the saved sound setting each time it plays.
 */
using System.Collections.Generic;
using IxraTor.Utilities;
using UnityEngine;

namespace IxraTor.Core
{
    /// <summary>
    /// 音效播放：每个音效一个AudioSource，音量乘以设置中的音效音量
    /// </summary>
    public class AudioControl : MonoSingleton<AudioControl>
    {
        /// <summary>
        /// One source per name, so playing a name again restarts that one source instead of
        /// overlapping with it.
        /// </summary>
        private readonly Dictionary<string, AudioSource> _sources = new Dictionary<string, AudioSource>();

        public void PlaySound(string name, float volume = 1f)
        {
            // A source whose Unity object was destroyed compares equal to null and gets recreated.
            if (!_sources.TryGetValue(name, out AudioSource source) || source == null)
            {
                source = new GameObject(name).AddComponent<AudioSource>();
                source.transform.SetParent(transform, false);
                source.clip = Singleton<ResourceManager>.Instance.Load<AudioClip>("Sound/" + name);
                _sources[name] = source;
            }
            // The setting is read on every play, and defaults to 1 when unset; for example, volume
            // 0.5 with a setting of 0.8 plays at 0.4.
            source.volume = volume * PlayerPrefs.GetFloat("soundVolume", 1f);
            source.Play();
        }

        public void SoundStop(string name)
        {
            if (_sources.TryGetValue(name, out AudioSource source) && source != null)
            {
                source.Stop();
            }
        }
    }
}
