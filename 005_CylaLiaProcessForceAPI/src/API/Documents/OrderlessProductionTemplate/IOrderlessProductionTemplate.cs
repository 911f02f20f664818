/*
 * Declares the orderless production template and its line contract. The six line fields are the
 * ones the production document copies when a template is chosen, so a field added here is not
 * carried over unless that copy is extended as well.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate
{
    /// <summary>Orderless production template (UDO DORBEFEN_OlProdTepl, header DORBEFEN_OPRT).</summary>
    public interface IOrderlessProductionTemplate : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Remarks { get; set; }
        DateTime U_Date { get; set; }
        /// <summary>
        /// The collection is also the current line, so its properties read and write whichever row
        /// is selected.
        /// </summary>
        IOrderlessProductionTemplateLines Lines { get; }
    }

    /// <summary>Lines lines (table DORBEFEN_PRT1); as a collection, the current line.</summary>
    public interface IOrderlessProductionTemplateLines : IUDOChildBean, IEnumerable<IOrderlessProductionTemplateLines>
    {
        string U_ItemCode { get; set; }
        string U_RevCode { get; set; }
        string U_RtgCode { get; set; }
        string U_ItemType { get; set; }
        string U_BomCode { get; set; }
        /// <summary>
        /// Integer field, unlike the five string codes before it. The production document copies it
        /// into its own U_BaseLine.
        /// </summary>
        int U_BaseLine { get; set; }
    }
}
