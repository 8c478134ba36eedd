/*
 * Fits every registered camera's viewport to a target aspect scale by letterboxing or
 * pillarboxing, while keeping each camera's own sub-rectangle. Each camera saves its starting
 * viewport in Awake, then joins a static registry in Start and applies the current ScreenManager
 * scale. ChangeAllAspect pushes a new scale to every registered camera, and ResetCameras empties
 * the registry.
 */
using UnityEngine;

public class ScreenManagerCamera : MonoBehaviour {

	private static ScreenManagerCamera[] itsInstances = new ScreenManagerCamera[10];
	private static int itsInstanceCount = 0;

	Camera itsCamera;
	private Rect itsCameraRect;
	private Rect itsBaseRect;
	private float itsAspectScale;

	private void Awake() {
		this.itsCamera = GetComponent<Camera>();
		this.itsCameraRect = this.itsCamera.rect;
		this.itsBaseRect = this.itsCameraRect;
	}

	private void Start() {
		itsInstances[itsInstanceCount] = this;
		itsInstanceCount++;
		this.itsAspectScale = ScreenManager.GetAspectScale();
		this.ChangeAspect(this.itsAspectScale);
	}

	/// <summary>
	/// Replaces the viewport that gets scaled, then reapplies the last scale so the new rect is
	/// used at once.
	/// </summary>
	public void ChangeRect(Rect theValue) {
		this.itsBaseRect = theValue;
		this.ChangeAspect(this.itsAspectScale);
	}

	public static void ChangeAllAspect(float theScale) {
		if (0 < itsInstanceCount) {
			for (int tmpIndex = 0; tmpIndex < itsInstanceCount; tmpIndex++) {
				itsInstances[tmpIndex].ChangeAspect(theScale);
			}
		}
	}

	/// <summary>
	/// Above 1 the viewport is narrowed and centred horizontally; below 1 it is shortened and
	/// centred vertically. For example, 2 gives width 0.5 at x 0.25, and 0.8 gives height 0.8 at y
	/// 0.1. A non-full base rect is then mapped inside that area, so base (0.5, 0, 0.5, 1) at scale
	/// 2 ends at x 0.5 with width 0.25.
	/// </summary>
	private void ChangeAspect(float theScale) {
		this.itsAspectScale = theScale;
		if (this.itsAspectScale == 1f) {
			this.itsCameraRect = this.itsBaseRect;
		}
		else {
			if (1f < this.itsAspectScale) {
				this.itsCameraRect.y = 0f;
				this.itsCameraRect.height = 1f;
				this.itsCameraRect.width = 1f / this.itsAspectScale;
				this.itsCameraRect.x = (1f - this.itsCameraRect.width) / 2f;
			}
			else {
				this.itsCameraRect.x = 0f;
				this.itsCameraRect.width = 1f;
				this.itsCameraRect.height = this.itsAspectScale;
				this.itsCameraRect.y = (1f - this.itsCameraRect.height) / 2f;
			}
			if (this.itsBaseRect != new Rect(0f, 0f, 1f, 1f)) {
				this.itsCameraRect.x += this.itsBaseRect.x * this.itsCameraRect.width;
				this.itsCameraRect.y += this.itsBaseRect.y * this.itsCameraRect.height;
				this.itsCameraRect.width *= this.itsBaseRect.width;
				this.itsCameraRect.height *= this.itsBaseRect.height;
			}
		}
		this.itsCamera.rect = this.itsCameraRect;
	}

	public static void ResetCameras() {
		if (0 < itsInstanceCount) {
			for (int tmpIndex = 0; tmpIndex < itsInstanceCount; tmpIndex++) {
				itsInstances[tmpIndex] = null;
			}
			itsInstanceCount = 0;
		}
	}

}
