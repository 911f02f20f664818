using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    /// <summary>The revisions of an item (table DORBEFEN_IDT1); as a collection, the current line.</summary>
    public partial interface IItemDetailsRevisions : IUDOChildBean, IEnumerable<IItemDetailsRevisions>
    {
        string U_Code { get; set; }
        string U_Description { get; set; }
        string U_ParentItemCode { get; set; }
        RevisionStatus U_Status { get; set; }
        YesNoType U_Default { get; set; }
        string U_Remarks { get; set; }
    }
}
