/*
 * Sound option toggles. OnEnable restores the effects and music mute states from PlayerPrefs,
 * where 1 means on and a missing key counts as on. Each toggle flips its mute, saves it, and shows
 * the matching off indicator while muted.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class OptionSetting : MonoBehaviour
{
	public GameObject fxOff;

	public GameObject bgmOff;

	private void OnEnable()
	{
		MasterAudio.MixerMuted = PlayerPrefs.GetInt("fx_option", 1) == 0;
		MasterAudio.PlaylistsMuted = PlayerPrefs.GetInt("bgm_option", 1) == 0;
		Validate();
	}

	private void Validate()
	{
		NGUITools.SetActive(fxOff, MasterAudio.MixerMuted);
		NGUITools.SetActive(bgmOff, MasterAudio.PlaylistsMuted);
	}

	public void ChangeFX()
	{
		MasterAudio.MixerMuted = !MasterAudio.MixerMuted;
		PlayerPrefs.SetInt("fx_option", (!MasterAudio.MixerMuted) ? 1 : 0);
		Validate();
	}

	public void ChangeBGM()
	{
		MasterAudio.PlaylistsMuted = !MasterAudio.PlaylistsMuted;
		PlayerPrefs.SetInt("bgm_option", (!MasterAudio.PlaylistsMuted) ? 1 : 0);
		Validate();
	}
}
