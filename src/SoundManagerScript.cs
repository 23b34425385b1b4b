/*
 * Global audio singleton, kept across scene loads. It owns one music source and one effects
 * source. The bMusic and bSfx flags gate playback, and each playSfx method plays its clip with
 * PlayOneShot only while bSfx is true. Update steps the music volume toward a fade target using
 * from, to, vol and wait.
 */
using UnityEngine;

using System;


[Serializable]

public class SoundManagerScript : MonoBehaviour {
	public static SoundManagerScript instance = null;

	public AudioClip menuMusic;

	public AudioClip sfx_put_piece;
	public AudioClip sfx_return_piece;
	public AudioClip sfx_click;
	public AudioClip sfx_win;

	public AudioClip sfx_ballons;
	public AudioClip sfx_hearts;
	public AudioClip sfx_bees;
	public AudioClip sfx_confetti;
	public AudioClip sfx_bubbles;

	public AudioClip sfx_apples;
	public AudioClip sfx_tamburine;
	public AudioClip sfx_balls;
	public AudioClip sfx_snow;
	public AudioClip sfx_needle;

	public AudioClip sfx_indian;
	public AudioClip sfx_sweat;
	public AudioClip sfx_coin;
	public AudioClip sfx_banana;
	public AudioClip sfx_wind;

	public AudioSource music;
	public AudioSource sfx;

	private float vol;

	private float from;
	private float to;
	private float wait;

	public bool bMusic = true;  
	public bool bSfx = true;	

	void Awake() {

		// Only the first instance is stored and kept alive. Later copies leave instance unchanged.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} 
	}

	void Start() {
		// Reads the singleton's flag and source, so the menu music is not restarted while it is
		// already playing.
		if (instance.bMusic && !instance.music.isPlaying) {
			music.clip       = menuMusic;
			music.loop		 = true;
			music.Play ();
		}
	}

	void Update(){
		updateVolume ();
	}

	public void stopMusic () {			
		bMusic = false;
		music.Stop ();
	}

	public void stopSfx() {
		if (sfx.isPlaying) {
			sfx.Stop ();
		}
	}

	/// <summary>
	/// After the fade to 0, the 2.3 s wait counts down in updateVolume and then calls fadeIn to
	/// ramp back up.
	/// </summary>
	public void fadeOut() {
		from = 1f;
		to = 0f;
		vol = from;
		wait = 2.3f;
	}

	public void fadeIn() {
		from = 0f;
		to = 1f;
		vol = from;
	}

	private void updateVolume() {

		// While music is off, neither the wait nor the volume advances.
		if (!bMusic) {
			return;
		}

		if (wait > 0) {
			wait -= Time.deltaTime;

			if (wait <= 0) {
				fadeIn ();
			}
		}

		// Equal ends mean no fade is active and the volume is left untouched. This includes the
		// start, where both are 0.
		if (from == to)
			return;

		// Steps of 0.1 per frame, so a full fade takes about ten frames at any frame rate. It
		// snaps to the target once within 0.1 of it.
		if (from > to) {
			
			if (vol > 0.1f) {
				vol -= 0.1f;
			} else {
				from = to;
				vol = to;
			}

		} else {
			if (vol < 0.9f) {
				vol += 0.1f;
			} else {
				from = to;
				vol = to;
			}
		}

		music.volume = vol;
	}

	public void switchMusic() {
		bMusic = !bMusic;
		if(!bMusic) {							
			music.Stop();
		}else{			
			music.Play ();
		}
	}

	public void switchSounds() {
		bSfx = !bSfx;	
		// Stops any effect playing, whether sounds were turned on or off.
		sfx.Stop ();
	}

	public void playSfx() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_put_piece);
	}

	public void playSfxReturnPiece() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_return_piece);
	}

	public void playSfxClick() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_click);
	}

	public void playSfxWin() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_win);
	}

	public void playSfxTamburine() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_tamburine);
	}

	public void playSfxBallons() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_ballons);
	}

	public void playSfxHearts() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_hearts);
	}

	public void playSfxBees() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_bees);
	}

	public void playSfxConfetti() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_confetti);
	}

	public void playSfxBubbles() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_bubbles);
	}

	public void playSfxBalls() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_balls);
	}

	public void playSfxApple() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_apples);
	}

	public void playSfxSnow() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_snow);
	}

	public void playSfxNeedle() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_needle);
	}

	public void playSfxIndian() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_indian);
	}

	public void playSfxSweat() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_sweat);
	}

	public void playSfxCoins() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_coin);
	}


	public void playSfxBanana() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_banana);
	}

	public void playSfxWind() {
		if (!bSfx) return;
		sfx.PlayOneShot (sfx_wind);
	}



}
