// The bill of materials as a form's object (UIUDOBean), its attachments (table DORBEFEN_BOM7, a child of the
// object in 001) and a component line's subcontracting flag (U_SubRecepitItem), as its screen reads and sets them.
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>The bill of materials reads itself from and writes itself to its screen, as the screen's handler calls it.</summary>
    public partial interface IBillOfMaterial : UIUDOBean
    {
        /// <summary>The bill's attachments (table DORBEFEN_BOM7).</summary>
        IBillOfMaterialAttachments Attachments { get; }
    }

    /// <summary>An attachment of the bill of materials; as a collection, the current line.</summary>
    public interface IBillOfMaterialAttachments : IUDOChildBean, IEnumerable<IBillOfMaterialAttachments>
    {
        string U_FullPath { get; set; }
        string U_AttPath { get; set; }
    }

    public partial interface IBillOfMaterialItems
    {
        YesNoType U_SubRecepitItem { get; set; }
    }

    public partial class BillOfMaterial
    {
        private readonly BillOfMaterialAttachments attachments;

        public IBillOfMaterialAttachments Attachments
        {
            get { return attachments; }
        }
    }

    public class BillOfMaterialAttachments : ChildBeans<IBillOfMaterialAttachments>, IBillOfMaterialAttachments
    {
        public BillOfMaterialAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM7"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_AttPath { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialItems
    {
        public YesNoType U_SubRecepitItem { get { return Get<YesNoType>(); } set { Set(value); } }
    }
}
