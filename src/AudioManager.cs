/*
 * Plays clips loaded by name from Resources/sound on three AudioSources that are added together on
 * first use: two for effects and one looping source for background music. Each play replaces the
 * clip on its own source, so a new effect on a channel cuts off the one still playing there.
 */
using UnityEngine;

// 声音管理：两个音效通道和一个循环的背景音乐
public class AudioManager : MonoBehaviour {

	AudioSource m_effectSource;
	AudioSource m_effectSource2;
	AudioSource m_bgSource;

	// 第一次用到时再加 AudioSource
	void initSources () {
		if(m_bgSource != null) {
			return;
		}
		m_effectSource = gameObject.AddComponent<AudioSource>();
		m_effectSource2 = gameObject.AddComponent<AudioSource>();
		m_bgSource = gameObject.AddComponent<AudioSource>();
		m_bgSource.loop = true;
	}

	void play (AudioSource source, string name) {
		source.clip = Resources.Load<AudioClip>("sound/" + name);
		source.Play();
	}

	// 短音效
	public void PlayAudioEffect (string name) {
		initSources();
		play(m_effectSource, name);
	}

	// 较长的音效，用第二个通道
	public void PlayAudioEffect2 (string name) {
		initSources();
		play(m_effectSource2, name);
	}

	// 背景音乐，替换当前的
	public void PlayBGaudio (string name) {
		initSources();
		play(m_bgSource, name);
	}

	public void StopBGAudio () {
		initSources();
		m_bgSource.Stop();
	}
}
