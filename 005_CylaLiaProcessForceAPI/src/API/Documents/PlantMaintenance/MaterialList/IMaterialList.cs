/*
 * Declares the material list's contract: header fields on IMaterialList, and line fields on
 * IMaterialListItems, which the header exposes through the read-only Items property. Because the
 * lines interface is also an IEnumerable of itself, one object is both the line collection and the
 * line being read.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList
{
    /// <summary>Material list (UDO DORBEFEN_MatList, header DORBEFEN_OMLT).</summary>
    public interface IMaterialList : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        string U_Class { get; set; }
        IMaterialListItems Items { get; }
    }

    /// <summary>Items lines (table DORBEFEN_MLT1); as a collection, the current line.</summary>
    public interface IMaterialListItems : IUDOChildBean, IEnumerable<IMaterialListItems>
    {
        string U_ItemCode { get; set; }
        string U_RevisionCode { get; set; }
        string U_Description { get; set; }
        double U_Quantity { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
    }
}
