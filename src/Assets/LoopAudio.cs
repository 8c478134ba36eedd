/*
 * Plays the sibling AudioSource with fades in and out, driven by a four-phase state machine.
 * PlayAudio and StopAudio only change the phase and fade speed, while the PlaySequence coroutine
 * applies the volume each frame, stops playback when a fade-out reaches zero, and counts
 * play-position wrap-arounds for the loop callback. Start must run before PlayAudio, because it
 * caches the source and its volume as the full level.
 */
using UnityEngine;
using System.Collections;

public class LoopAudio : MonoBehaviour {
	private AudioSource			itsAudioSource;
	private float				itsBaseVolume;
	private float				itsVolumeRate;
	private float				itsVolumeSpeed;
	private enumLoopAudioPhase	itsPhase;
	private enum enumLoopAudioPhase {
		OFF, START, ON, STOP
	}
	private bool				isActive;
	private System.Action<int>		itsLoopSignal;

	// Use this for initialization
	void Start () {
		itsAudioSource = GetComponent<AudioSource>();
		itsBaseVolume = itsAudioSource.volume;
	}
	
	public void PlayAudio(float theDelay) {
		switch (itsPhase) {
		case enumLoopAudioPhase.OFF:
			itsPhase = enumLoopAudioPhase.START;
			if (0f < theDelay) {
				itsVolumeRate = 0f;
				// A 2 second delay gives speed 0.5, so the rate climbs from 0 to 1 over two
				// seconds of frame time.
				itsVolumeSpeed = 1f / theDelay;
			} else {
				itsVolumeRate = 1f;
				itsVolumeSpeed = 1f;
			}
			itsAudioSource.volume = itsBaseVolume * itsVolumeRate;
			StartCoroutine("PlaySequence");
			break;
		// Restarting during a fade-out fades up from the current rate and reuses the coroutine
		// that is still running.
		case enumLoopAudioPhase.STOP:
			itsPhase = enumLoopAudioPhase.START;
			if (0f < theDelay) {
				itsVolumeSpeed = 1f / theDelay;
			} else {
				itsVolumeRate = 1f;
				itsVolumeSpeed = 1f;
			}
			itsAudioSource.volume = itsBaseVolume * itsVolumeRate;
			break;
		case enumLoopAudioPhase.START:
		case enumLoopAudioPhase.ON:
			// 何もしない
			break;
		}
	}


	public void StopAudio(float theDelay) {
		switch (itsPhase) {
		case enumLoopAudioPhase.START:
		case enumLoopAudioPhase.ON:
			itsPhase = enumLoopAudioPhase.STOP;
			if (0f < theDelay) {
				itsVolumeSpeed = 1f / theDelay;
			} else {
				// With a zero delay the rate drops at once; the coroutine's next subtraction goes
				// below zero and ends playback.
				itsVolumeRate = 0f;
				itsVolumeSpeed = 1f;
			}
			break;
		}
	}

	private IEnumerator PlaySequence() {
		int theLoopCount = 0;
		int theCurrentTime = 0;
		itsAudioSource.Play();
		isActive = true;
		while (isActive) {
			switch (itsPhase) {
			case enumLoopAudioPhase.START:
				itsVolumeRate += itsVolumeSpeed * Time.deltaTime;
				if (1f < itsVolumeRate) {
					itsVolumeRate = 1f;
					itsPhase = enumLoopAudioPhase.ON;
				}
				itsAudioSource.volume = itsBaseVolume * itsVolumeRate;
				break;
			case enumLoopAudioPhase.STOP:
				itsVolumeRate -= itsVolumeSpeed * Time.deltaTime;
				if (itsVolumeRate < 0f) {
					itsVolumeRate = 0f;
					isActive = false;
				}
				itsAudioSource.volume = itsBaseVolume * itsVolumeRate;
				break;
			case enumLoopAudioPhase.ON:
				// 何もしない
				break;
			}
			if (isActive) {
				// A play position lower than last frame's, such as 44000 then 120, counts as one
				// completed loop.
				int theTime = itsAudioSource.timeSamples;
				if (theTime < theCurrentTime) {
					++theLoopCount;
					if (itsLoopSignal != null) {
						itsLoopSignal(theLoopCount);
					}
				}
				theCurrentTime = theTime;
				// The yield sits inside the check, so the frame that finishes a fade-out goes
				// straight on to Stop.
				yield return null;
			}
		}
		itsAudioSource.Stop();
		// Returning to OFF lets the next PlayAudio start a fresh coroutine.
		itsPhase = enumLoopAudioPhase.OFF;
	}

	public void SetLoopSignal(System.Action<int> theLoopSignal) {
		itsLoopSignal = theLoopSignal;
	}
}
