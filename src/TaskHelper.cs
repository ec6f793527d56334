/*
 * Waits the given unscaled real time by yielding until it has passed.
 */
using System.Threading.Tasks;
using UnityEngine;

public static class TaskHelper {
	public static async Task WaitForRealSeconds(float time) {
		float start = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup < start + time) {
			await Task.Yield();
		}
	}
}
