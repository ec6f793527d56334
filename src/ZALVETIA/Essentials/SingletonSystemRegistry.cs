using System.Collections.Generic;

namespace ZALVETIA.Essentials
{
	/// <summary>
	/// Shared static list of ISingletonSystem instances, which starts empty.
	/// </summary>
	public static class SingletonSystemRegistry
	{
		public static List< ISingletonSystem > SingletonSystems = new List< ISingletonSystem >();
	}
}
