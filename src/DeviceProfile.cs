/*
 * Maps a device name to fixed screen metrics held in static fields; ApplyDeviceProfile must run
 * before the read-only properties return anything but zero.
 */
using UnityEngine;

public class DeviceProfile {
	static int dpi;
	static int width;
	static int height;
	static float screenSize;


	/// <summary>
	/// Names are compared against cached strings; an unmatched name leaves the fields unchanged, so
	/// the result is false only if no earlier call matched.
	/// </summary>
	public static bool ApplyDeviceProfile(string deviceName){
		if(deviceName == ResourceLoader.GetCachedString(22587)
			|| deviceName == ResourceLoader.GetCachedString(22580))
		{
			dpi = 458;
			width = 2688;
			height = 1242;
			screenSize = 6.5f;
		}
		else if(deviceName == ResourceLoader.GetCachedString(22529)
			|| deviceName == ResourceLoader.GetCachedString(22554)
			|| deviceName == ResourceLoader.GetCachedString(22551))
		{
			dpi = 458;
			width = 2436;
			height = 1125;
			screenSize = 5.8f;
		}
		else if(deviceName == ResourceLoader.GetCachedString(22752))
		{
			dpi = 326;
			width = 1792;
			height = 828;
			screenSize = 6.1f;
		}

		return dpi != 0;
	}

	public static int Dpi {
		get {
			return dpi;
		}
	}

	public static int Width {
		get {
			return width;
		}
	}

	public static int Height {
		get {
			return height;
		}
	}

	public static float ScreenSize {
		get {
			return screenSize;
		}
	}
}
