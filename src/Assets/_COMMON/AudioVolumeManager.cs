/*
 * Keeps a volume position from 0 to 1000, loaded from PlayerPrefs when a key is set, and maps it
 * on a logarithmic curve to the global AudioListener volume.
 */
using UnityEngine;

public class AudioVolumeManager : MonoBehaviour {

	[SerializeField]
	private	string		itsPrefsKey;
	[SerializeField]
	private	int			itsDefaultPosition;
	private	int			itsCurrentPosition;

	// Use this for initialization
	void Awake () {
		if (0 < itsPrefsKey.Length) {
			itsCurrentPosition = Mathf.Clamp(PlayerPrefs.GetInt(itsPrefsKey, itsDefaultPosition), 0, 1000);
		} else {
			itsCurrentPosition = Mathf.Clamp(itsDefaultPosition, 0, 1000);
		}
		SetAudioVolume(itsCurrentPosition);
	}

	public void SetVolumePosition(int thePosition) {
		itsCurrentPosition = Mathf.Clamp(thePosition, 0, 1000);
		SetAudioVolume(itsCurrentPosition);
	}

	public int LinearToPosition(float theLinearPosition) {
		return Mathf.RoundToInt( Mathf.Log( theLinearPosition*100f + 1f, 101f ) *1000f );
	}

	public int RefVolumePosition() {
		return itsCurrentPosition;
	}

	public void SavePrefs() {
		// Nothing is saved when the key is empty.
		if (0 < itsPrefsKey.Length) {
			PlayerPrefs.SetInt(itsPrefsKey, itsCurrentPosition);
		}
	}

	private void SetAudioVolume(int thePosition) {
		// Position p gives (101^(p/1000) - 1) / 100, so 0 is silent, 1000 is full and 500 is about
		// 0.09. LinearToPosition inverts this, so a linear 0.5 maps to about 852.
		AudioListener.volume = Mathf.Clamp01( (Mathf.Pow(101f, thePosition*0.001f) - 1f) / 100f );
	}
}
