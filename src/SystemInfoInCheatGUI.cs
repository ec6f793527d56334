/*
 * Shows a multi-line memory summary in the cheat GUI, rebuilt on every read. RAM is in MB, the
 * managed heap and Unity totals are in KB, and graphics-driver memory is in MB.
 */
using ZALVETIA.Essentials.CheatGui;
using System;
using UnityEngine;
using UnityEngine.Profiling;

public class SystemInfoInCheatGUI : MonoBehaviour {
	[CheatGuiDisplayable]
	string MemoryInfoText {
		get {
			return string.Format("RAM: {0} MB\n", SystemInfo.systemMemorySize) +
				string.Format("Mono: {0} KB\n", GC.GetTotalMemory(false) / 1024) +
				string.Format("VideoMem: {0} MB\n", Profiler.GetAllocatedMemoryForGraphicsDriver() / (1024 * 1024)) +
				string.Format("UnityTotal: {0} KB\n", Profiler.GetTotalReservedMemoryLong() / 1024) +
				string.Format("UnityAlloc: {0} KB", Profiler.GetTotalAllocatedMemoryLong() / 1024);
		}
	}
}
