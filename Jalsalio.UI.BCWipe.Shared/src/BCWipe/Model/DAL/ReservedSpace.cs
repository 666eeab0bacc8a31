/*
 * Maps the "reservedSpace" JSON entity, which is a list of volumes. Copying from another instance
 * replaces the list contents with clones, and SetParent makes this object the parent of every
 * volume.
 */
using Jalsalio.UI.MVVM.Model.DAL.Json;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL
{
	public class ReservedSpace		
		: BCWipeFamilyJsonDalObject<ReservedSpace>
	{
		[JsonProperty(PropertyName = "volumes")]
		public IList<Volume> Volumes { get; set; }


		public ReservedSpace()
			: base()
		{ }

		[JsonIgnore]
		public override string JsonEntityName => "reservedSpace";

		public override void UpdateReferencePublicPropertiesFrom(ReservedSpace anotherObj)
		{
			// Reuses the existing list when there is one, so other references to that list see the
			// new contents.
			if(Volumes != null)
			{
				Volumes.Clear();
			}
			else
			{
				Volumes = new List<Volume>();
			}

			foreach (Volume volume in anotherObj.Volumes)
			{
				Volumes.Add(volume.Clone());
			}

			// Attaches the newly cloned volumes to this object while keeping this object's current
			// parent.
			SetParent(Parent);
		}

		public override void UpdateValuePublicPropertiesFrom(ReservedSpace anotherObj)
		{
			// No primitives
		}

		public override void UpdateMetaPublicPropertiesFrom(ReservedSpace anotherObj)
		{
		}

		public override void SetParent(JsonDalObject obj)
		{
			base.SetParent(obj);

			// Volumes is null before any list has been assigned or deserialized.
			if (Volumes != null)
			{
				foreach (Volume volume in Volumes)
				{
					volume.SetParent(this);
				}
			}
		}
	}
}
