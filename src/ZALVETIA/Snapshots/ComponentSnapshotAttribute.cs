/*
 * Field or property marker whose Reference flag comes from the constructor, defaults to false, and
 * cannot change afterwards.
 */
using System;


namespace ZALVETIA.Snapshots {
	[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property )]
	public class ComponentSnapshotAttribute : UnityEngine.PropertyAttribute
	{
		public bool Reference { get; private set; }

		public ComponentSnapshotAttribute (bool saveReference = false) {
			this.Reference = saveReference;
		}
	}
}
