/*
 * Estimates the pixel density and the physical screen width. The device-reported DPI is used only
 * on mobile platforms; otherwise, or when that value is zero, a per-platform estimate scaled by
 * screen width stands in for it.
 */
using ZALVETIA.Essentials;
using UnityEngine;

public static class ScreenDimension {
	private const float centimetersPerInch = 2.54f;
	private const float defaultDPiAssumption_Standalone = 350 / 2f; //165-172 ppi, but uncommon
	private const float defaultDPiAssumption_TV = 350 / 2f; //165-172 ppi, but uncommon
	private const float defaultDPiAssumption_TOUCH = 640 / 2f; //320-440 ppi

	public static float GetDotsPerCentimeter() {
		float dpi = 0.0f;
		switch(PlatformHelper.GetPlatform()) {
			case PlatformHelper.Platform.Ios:
			case PlatformHelper.Platform.WP8:
			case PlatformHelper.Platform.Android:
				dpi = Screen.dpi;
				break;
		}
		// Platforms not listed above always reach this estimate.
		if(dpi == 0) {
			dpi = GetDefaultDPI();
		}

		return dpi / centimetersPerInch;
	}

	public static float GetScreenWidthInCm() {
		return (Screen.width) / GetDotsPerCentimeter();
	}

	private static float GetDefaultDPI() {
		switch(PlatformHelper.GetPlatform()) {
			case PlatformHelper.Platform.Ios:
			case PlatformHelper.Platform.Android:
				// Width/6 dpi means the computed width is always 6 inches, about 15.24 cm,
				// whatever the resolution.
				return ((1.0f / 6.0f) * Screen.width);
			case PlatformHelper.Platform.Editor:
			case PlatformHelper.Platform.Windows:
			case PlatformHelper.Platform.Mac:
			case PlatformHelper.Platform.Linux:
			case PlatformHelper.Platform.WSA:
				// This works out to 1920 × 2.54 / 175 ≈ 27.87 cm of screen width at any
				// resolution.
				return ((defaultDPiAssumption_Standalone / 1920.0f) * Screen.width);
			case PlatformHelper.Platform.XBoxOne:
			case PlatformHelper.Platform.PS4:
				return ((defaultDPiAssumption_TV / 1920.0f) * Screen.width);
			default:
				return defaultDPiAssumption_TOUCH;
		}
	}
}
