/*
 * Tracks the window size against a standard pixel size and exposes the ratio of the current aspect
 * to the base aspect as a static scale, pushed to ScreenManagerCamera on each size change. Awake
 * derives the base aspect and its smallest integer unit. The Start coroutine polls the screen,
 * handles entering fullscreen, and once a resize has held for about half a second it counts a
 * check and calls the update delegate. Static helpers set resolutions, snap the window to whole
 * units and report whether the size fits.
 */
using UnityEngine;
using System.Collections;

public class ScreenManager : MonoBehaviour {

	[SerializeField]
	private		Vector2Int			itsStandardSize;	// 64 dot aspect: example 160x144
	private		static float		itsAspectScale = 0f;		// current = base * result;
	private	static	int				itsCheckCount = 0;
	private	static	int				itsBaseWidth;			// base aspect
	private	static	int				itsBaseHeight;
	private	static	int				itsUnitWidth;		// fit control
	private	static	int				itsUnitHeight;
	private	static	int				itsCurrentWidth;		// input: screen size
	private	static	int				itsCurrentHeight;
	private	static	int				itsFitScale = 1;		// option: window size proportion when resize screen
	private static	bool			itsFullscreenFlag = false;		// getter
	private	static	UnityEngine.Resolution	itsScreenResolution;
	private	static	System.Action		itsUpdateSignal = null;
	private	Camera				itsCamera;
	private	float				itsCurrentAspect;
	private	float				itsBaseAspect;

	// Use this for initialization
	void Awake () {
		itsCamera = GetComponent<Camera>();
		itsBaseWidth = itsStandardSize.x;
		itsBaseHeight = itsStandardSize.y;
		// The factor 90 appears in both the base and current aspect and cancels in their ratio.
		itsBaseAspect = (90f * itsBaseWidth) / itsBaseHeight;
		// Example: a 160x144 standard has divisor 16, giving a 10x9 unit.
		int theGCM = GCM(itsBaseHeight, itsBaseWidth);
		itsUnitWidth = itsBaseWidth / theGCM;
		itsUnitHeight = itsBaseHeight / theGCM;
		itsCurrentWidth = itsStandardSize.x;
		itsCurrentHeight = itsStandardSize.y;
		itsScreenResolution = Screen.currentResolution;
		SetupAspect();
		ScreenManagerCamera.ResetCameras();
	}

	IEnumerator Start () {
		float	theCheckInterval = 0.1f;
		float	theCheckTime = float.PositiveInfinity;
		// A lower depth makes this camera draw before the main camera.
		if (Camera.main.depth <= itsCamera.depth) {
			itsCamera.depth = Camera.main.depth - 1;
			if (Application.isEditor) {
				print ("ScreenManager: Depth adjusted.");
			}
		}
		// A window under half the standard size on either side is reset to the standard size.
		if (Screen.width < itsBaseWidth / 2 || Screen.height < itsBaseHeight / 2) {
			ResetWindow();
		}
		while (true) {
			if (!Screen.fullScreen) {
				itsFullscreenFlag = false;
			}
			// The flag records that a fullscreen resolution has already been set, so fullscreen
			// entered some other way is resized once; leaving fullscreen clears it.
			if (Screen.fullScreen && !itsFullscreenFlag) {
				FullScreenWindow();
			} else if (itsCurrentWidth != Screen.width || itsCurrentHeight != Screen.height) {
				itsCurrentWidth = Screen.width;
				itsCurrentHeight = Screen.height;
				SetupAspect();
				ScreenManagerCamera.ChangeAllAspect(itsAspectScale);
				theCheckInterval = 0.05f;
				theCheckTime = Time.time + 0.5f;
			} else if (theCheckTime < Time.time) {
				++itsCheckCount;
				theCheckInterval = 0.1f;
				theCheckTime = float.PositiveInfinity;			// 実行終了
				if (itsUpdateSignal != null) {
					itsUpdateSignal();
				}
			}
			itsScreenResolution = Screen.currentResolution;
			yield return new WaitForSeconds(theCheckInterval);
		}
	}
	
	private void SetupAspect() {
		// Example: base 160x144 and a 320x144 window give scale 2. An exactly equal aspect
		// disables this camera, and any other aspect enables it.
		itsCurrentAspect = (90f * itsCurrentWidth) / itsCurrentHeight;
		itsAspectScale = itsCurrentAspect / itsBaseAspect;
		if (itsAspectScale == 1f) {
			if (itsCamera) {
				itsCamera.enabled = false;
			}
		} else {
			if (itsCamera) {
				itsCamera.enabled = true;
			}
		}
	}

	public static int RefCheckCount() {
		return itsCheckCount;
	}

	// 変倍率（X方向）：0はエラー
	public static float GetAspectScale() {
		return itsAspectScale;
	}

	public static Vector2Int GetCurrentSize() {
		return new Vector2Int(itsCurrentWidth, itsCurrentHeight);
	}

	public static bool RefFullScreen() {
		return Screen.fullScreen;
	}

	public static void FullScreenWindow() {
		FullScreenWindow(itsFitScale);
	}

	public static void FullScreenWindow(int theFitScale) {
		// -1 uses the desktop resolution read at the last poll, 0 the standard size, and other
		// values snap to whole units.
		switch (theFitScale) {
		case -1:
			Screen.SetResolution(itsScreenResolution.width, itsScreenResolution.height, true);
			itsFullscreenFlag = true;
			return;
		case 0:
			Screen.SetResolution(itsBaseWidth, itsBaseHeight, true);
			itsFullscreenFlag = true;
			return;
		}
		// Example: with a 10x9 unit, a 1920x1080 desktop and scale 2, the width is (1920/10/2)*2 =
		// 192 units and the height is (1080/9/2)*2 = 120 units, giving 1920x1080. The sides are
		// snapped separately, so the aspect can differ from the unit's.
		int	theWidth = (itsScreenResolution.width / itsUnitWidth / theFitScale) * theFitScale;		// unitで調整する
		int	theHeight = (itsScreenResolution.height / itsUnitHeight / theFitScale) * theFitScale;
		Screen.SetResolution(itsUnitWidth * theWidth, itsUnitHeight * theHeight, true);
		itsFullscreenFlag = true;
	}

	public static void ResizeWindow(Vector2Int theValue) {
		Screen.SetResolution(theValue.x, theValue.y, false);
		itsFullscreenFlag = false;
	}

	public static void ResetWindow() {
		Screen.SetResolution(itsBaseWidth, itsBaseHeight, false);
		itsFullscreenFlag = false;
	}

	// 現在の表示をベースの整数倍アスペクトにリサイズする
	public static void FitWindow() {
		FitWindow(itsFitScale);
	}

	// theFitScale倍でフィットさせる
	public static void FitWindow(int theFitScale) {
		// The limiting side picks the unit count. Example: a 10x9 unit and a 500x300 window give
		// 300/9 = 33 units, so 330x297 at scale 1, or 32 units (320x288) at scale 2.
		if (itsAspectScale != 1f || 1 < theFitScale) {		// no effect on the base aspect
			int	theResult;
			if (1f < itsAspectScale) {
				theResult = itsCurrentHeight / itsUnitHeight;
			} else {
				theResult = itsCurrentWidth / itsUnitWidth;
			}
			theResult = (theResult / theFitScale) * theFitScale;
			Screen.SetResolution(itsUnitWidth * theResult, itsUnitHeight * theResult, Screen.fullScreen);
		}
	}

	// 現在の表示状態が整数倍アスペクトか
	public static bool GetFitState () {
		return GetFitState(itsFitScale);
	}

	// theFitScale倍を超えないかチェック
	public static bool GetFitState (int theFitScale) {
		bool	ret = true;
		if (itsAspectScale != 1f) {
			ret = false;
		} else {
			if (1 < theFitScale) {
				if (0 < (itsCurrentWidth % theFitScale) || 0 < (itsCurrentHeight % theFitScale)) {
					ret = false;
				}
			}
		}
		return ret;
	}

	// utility
	private static int GCM(int theValue1, int theValue2) {
		int ret = 0;
		if (theValue2 < theValue1) {
			int	theTemp = theValue1;
			theValue1 = theValue2;
			theValue2 = theTemp;
		}
		int theMod = theValue2 % theValue1;
		if (0 < theMod) {
			ret = GCM(theMod, theValue1);
		} else {
			ret = theValue1;
		}
		return ret;
	}

	public static void SetFitScale (int theValue) {
		itsFitScale = theValue;
	}

	public static void SetUpdateDelegate (System.Action theUpdateSignal) {
		itsUpdateSignal = theUpdateSignal;
	}

	/// <summary>
	/// Clearing the static delegate keeps it from being called through an instance created later.
	/// </summary>
	private void OnDestroy() {
		itsUpdateSignal = null;
	}
}
