/*
 * Draws a frame-rate readout in one screen corner or edge using immediate-mode GUI, and exposes
 * min/max values and settings to the cheat GUI. OnGUI rebuilds the label rectangle only when
 * position changes. Every updateInterval seconds it recomputes the rate and writes the text into a
 * small ring of strings, and on every pass it draws that ring with fading alpha. The cheat GUI
 * edits entries, updateInterval and smoothed on each render pass and keeps entries at one or more,
 * which the modulo steps rely on.
 */
using ZALVETIA.Essentials.CheatGui;
using UnityEngine;

public class DisplayFPS : ZALVETIA.Essentials.SingletonMonoBehaviour<DisplayFPS> {
	[System.Serializable]
	public enum Position {
		Disabled,
		LeftTop,
		RightTop,
		CenterTop,
		LeftBottom,
		RightBottom,
		CenterBottom
	}

	public Position position = Position.LeftTop;
	public Color color = new Color(1f, 1f, 1f);

	public bool startVisible = false;

	public bool smoothed = true;
	public float updateInterval = 0.2f;
	public int entries = 1;

	[CheatGuiDisplayable(isInteractable: false)]
	public float maxFPS = -1f;
	[CheatGuiDisplayable(isInteractable: false)]
	public float minFPS = -1f;
	/// <summary>
	/// Ring buffer of formatted readings; it grows up to entries items, after which slots are
	/// overwritten in turn.
	/// </summary>
	private System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();

	[CheatGuiInvokable]
	public void ResetMinMax() {
		this.maxFPS = -1f;
		this.minFPS = -1f;
	}

	[CheatGuiDisplayable(isInteractable: false)]
	public bool isVisible { get; private set; }

	/// <summary>
	/// Index of the slot the next reading is written into.
	/// </summary>
	private int curIdx = 0;

	private GUIStyle _textStyle = new GUIStyle();
	private float dt; // Average time interval between renderer frames
	public float lastFPS { get; private set; } // Calculated frames per seconds
	protected float _lastUpdateTime = 0;
	private Rect rec;
	private float o = 20; // Pixel offset from screen border
	private float h; // Element height
	private float w; // Element width
	private Position oldPos;

	protected override void Awake() {
		base.Awake();

		// Font size is 2% of screen height, truncated; a 1080-pixel screen gives 21.
		this._textStyle.fontSize = (int)(Screen.height * 0.02f);
		// A disabled MonoBehaviour receives no OnGUI calls, so enabled doubles as the visibility
		// switch.
		this.enabled = this.isVisible = this.startVisible;
	}

	void OnGUI() {

		this.h = Screen.height * 0.02f;
		this.w = Screen.width;

		// A Disabled or unlisted position returns before drawing and leaves oldPos unchanged.
		if(oldPos != position) {
			switch(position) {
				case Position.Disabled:
				default:
					return;

				case Position.LeftTop:
					_textStyle.alignment = TextAnchor.UpperLeft;
					// The rectangle spans the full screen width, so horizontal placement comes
					// from the text alignment rather than from x.
					rec = new Rect(o, o, w, h);
					break;

				case Position.LeftBottom:
					_textStyle.alignment = TextAnchor.LowerLeft;
					rec = new Rect(o, (Screen.height - o - h), w, h);
					break;

				case Position.CenterBottom:
					_textStyle.alignment = TextAnchor.LowerCenter;
					rec = new Rect(Screen.width / 2 - w / 2, (Screen.height - o - h), w, h);
					break;

				case Position.RightTop:
					_textStyle.alignment = TextAnchor.UpperRight;
					rec = new Rect((Screen.width - o - w), o, w, h);
					break;

				case Position.CenterTop:
					_textStyle.alignment = TextAnchor.UpperCenter;
					rec = new Rect(Screen.width / 2 - w / 2, o, w, h);
					break;

				case Position.RightBottom:
					_textStyle.alignment = TextAnchor.LowerRight;
					rec = new Rect((Screen.width - o - w), (Screen.height - o - h), w, h);
					break;
			}

			oldPos = position;
		}

		// Only update FPS count and update string every updateInterval seconds
		if(updateInterval <= 0 || Time.time - _lastUpdateTime > updateInterval) {
			_UpdateFPS();
			this._lastUpdateTime = Time.time;

			string s = GetFPSString(this.lastFPS);
			if(curIdx + 1 > values.Count) {
				values.Add(s);
			} else {
				values[curIdx] = s;
			}

			DrawEntries(rec);

			// Advanced after drawing, so the entry just written is drawn in the same pass.
			curIdx = (curIdx + 1) % entries;
		} else {
			DrawEntries(rec);
		}
	}

	private string GetFPSString(float fps) {
		// Truncates to three decimals and then formats with two, so 59.9876 becomes 59.987 and is
		// shown as "59.99 FPS".
		return ((int)(fps * 1000f) / 1000f).ToString("0.00") + " FPS";
	}

	public void DrawEntries(Rect rect) {
		int n = Mathf.Min(entries, values.Count);
		float alpha = 1.0f;

		// Each further line is shifted one row away from the screen edge and gets 0.8/n less
		// alpha; with n = 4 the alphas are 1.0, 0.8, 0.6 and 0.4.
		for(int i = n - 1; i >= 0; i--) {
			int idx = (i + curIdx) % n;
			color.a = alpha;
			_textStyle.normal.textColor = color;

			GUI.Label(rect, values[idx], _textStyle);
			switch(position) {
				case Position.Disabled:
					break;

				case Position.LeftTop:
				case Position.RightTop:
				case Position.CenterTop:
					rect.y += Screen.height * 0.02f;
					break;

				case Position.LeftBottom:
				case Position.RightBottom:
				case Position.CenterBottom:
					rect.y -= Screen.height * 0.02f;
					break;
			}
			alpha -= (1.0f / n * 0.8f);
		}
	}

	private void _UpdateFPS() {
		if(smoothed)
			dt = Time.smoothDeltaTime;
		else
			dt = Time.deltaTime;
		// A zero delta leaves lastFPS at its previous value instead of dividing by zero.
		if(dt > 0.0)
			lastFPS = 1 / dt;

		// Save highest registered FPS
		if(lastFPS > maxFPS || maxFPS == -1)
			maxFPS = lastFPS;

		// Save lowest registered FPS
		if(lastFPS < minFPS || minFPS == -1)
			minFPS = lastFPS;
	}

	[CheatGuiInvokable]
	private void ToggleVisibility() {
		this.isVisible = !this.isVisible;
		this.enabled = this.isVisible;
	}

	[CheatGuiCustomContent]
	private ZALVETIA.Essentials.CheatGui.Cursor DrawValueButtons(ZALVETIA.Essentials.CheatGui.Cursor cursor, bool isRenderPass) {
		Rect buttonRect = cursor.Allocate(CheatGui.buttonHeight);

		if(isRenderPass) {
			int numberOfEntries = 1;
			buttonRect.width /= 2;
			GUI.Label(buttonRect, "Number of entries to show: ");
			buttonRect.x += buttonRect.width;
			// The field is parsed on every render pass, so any text that is not a positive integer
			// resets entries to 1 at once.
			if(int.TryParse(
				GUI.TextField(
					buttonRect,
					this.entries.ToString()), out numberOfEntries) && numberOfEntries > 0) {
				this.entries = numberOfEntries;
			} else {
				this.entries = 1;
			}

			buttonRect = cursor.Allocate(CheatGui.buttonHeight);
			float interval = 0.2F;
			buttonRect.width /= 2;
			GUI.Label(buttonRect, "Update interval: ");
			buttonRect.x += buttonRect.width;
			// Unparseable text resets the interval to 0.2; zero and negative values are accepted
			// and mean an update on every pass.
			if(float.TryParse(
				GUI.TextField(
					buttonRect,
					this.updateInterval.ToString()), out interval)) {
				this.updateInterval = interval;
			} else {
				this.updateInterval = 0.2F;
			}

			buttonRect = cursor.Allocate(CheatGui.buttonHeight);
			this.smoothed = GUI.Toggle(buttonRect, this.smoothed, "Smoothed deltatime");
		}
		return cursor;
	}
}
