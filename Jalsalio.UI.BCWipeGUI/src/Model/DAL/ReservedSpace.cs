/*
 * Holds a list of volumes exchanged under the JSON name "reservedSpace" and keeps each volume's
 * parent pointing at this object. Copying from another instance replaces the volumes with clones,
 * then calls SetParent with the current parent, which sets the base parent again and links every
 * volume back here. Volumes stays null until a copy creates it or the JSON supplies it.
 */
using Jalsalio.UI.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Jalsalio.UI.BCWipeGUI.Model.DAL
{
    public class ReservedSpace : BCWipeJsonDalObject<ReservedSpace>
    {
        [JsonProperty(PropertyName = "volumes")]
        public IList<Volume> Volumes { get; set; }

        [JsonIgnore]
        public override string JsonEntityName
        {
            get { return "reservedSpace"; }
        }

        /// <summary>
        /// A null source volume list throws here.
        /// </summary>
        public override void UpdateReferencePublicPropertiesFrom(ReservedSpace anotherObj)
        {
            if (this.Volumes != null)
            {
                this.Volumes.Clear();
            }
            else
            {
                this.Volumes = new List<Volume>();
            }
            foreach (Volume elem in anotherObj.Volumes)
            {
                // The result of Clone is added, not the source volume, so the source list is never
                // referenced from here.
                this.Volumes.Add(elem.Clone());
            }

            // Re-parents the newly cloned volumes to this object.
            this.SetParent(this.Parent);
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Override method, implementation does nothing")]
        public override void UpdateValuePublicPropertiesFrom(ReservedSpace anotherObj)
        {
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Override method, implementation does nothing")]
        public override void UpdateMetaPublicPropertiesFrom(ReservedSpace anotherObj)
        {
        }

        public override void SetParent(BCWipeJsonDalObject obj)
        {
            // The base call runs first, so this object's own parent is set before its volumes are
            // pointed at it.
            base.SetParent(obj);

            // Volumes is null when the JSON has no "volumes" field.
            if (this.Volumes != null)
            {
                foreach (Volume elem in this.Volumes)
                {
                    // Each volume's parent is this ReservedSpace, not the obj passed in.
                    elem.SetParent(this);
                }
            }
        }
    }
}
