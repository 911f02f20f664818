/*
 * Declares what the costed bill of materials classes implement: a header interface that adds
 * UIUDOBean to IUDOBean and exposes its lines, and a line interface that is both a child bean and
 * an enumerable of its own type. Every member has a getter and a setter except Lines, which is
 * get-only, so callers fill lines through that collection rather than replacing it.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials
{
    /// <summary>A saved costed bill of materials (UDO DORBEFEN_OCBM, lines DORBEFEN_CBM1): the costs of an
    /// item's revision in a cost category, as calculated, with the tree of its lines.</summary>
    public interface ICostedBillOfMaterials : IUDOBean, UIUDOBean
    {
        /// <summary>
        /// Code is the string key and DocEntry the int one; both are settable through the
        /// interface.
        /// </summary>
        string Code { get; set; }
        string Name { get; set; }
        int DocEntry { get; set; }
        /// <summary>
        /// Get-only, so a bean cannot be given another line collection.
        /// </summary>
        ICostedBillOfMaterialsLines Lines { get; }
        string U_ItemCode { get; set; }
        string U_RevCode { get; set; }
        string U_WhsCode { get; set; }
        string U_RtgCode { get; set; }
        string U_CostCategoryCode { get; set; }
        double U_Quantity { get; set; }
        double U_BatchSize { get; set; }
        double U_Yield { get; set; }
        double U_TCMaterial { get; set; }
        double U_TCResources { get; set; }
        double U_TCFixedOH { get; set; }
        double U_TCVariableOH { get; set; }
        double U_TCTotal { get; set; }
        double U_TCMaterialPrct { get; set; }
        double U_TCResourcesPrct { get; set; }
        double U_TCFixedOHPrct { get; set; }
        double U_TCVariableOHPrct { get; set; }
        /// <summary>
        /// The four option flags use YesNoType from the Enumerators namespace, which is why that
        /// using directive is here.
        /// </summary>
        YesNoType U_UseRealRMCosts { get; set; }
        YesNoType U_UseFGBatchSize { get; set; }
        YesNoType U_UseCPCosts { get; set; }
        YesNoType U_UseSCCosts { get; set; }
    }

    /// <summary>The lines of a saved costed bill of materials (table DORBEFEN_CBM1); as a collection, the current line.</summary>
    public interface ICostedBillOfMaterialsLines : IUDOChildBean, IEnumerable<ICostedBillOfMaterialsLines>
    {
        /// <summary>
        /// U_LineLevel is the only int on a line; every other column is a string or a double, and
        /// U_RscTimeInSec is declared string.
        /// </summary>
        int U_LineLevel { get; set; }
        string U_LineType { get; set; }
        string U_Guid { get; set; }
        string U_ParentGuid { get; set; }
        string U_BomCode { get; set; }
        string U_ItemCode { get; set; }
        string U_RtgCode { get; set; }
        string U_OprCode { get; set; }
        string U_RscCode { get; set; }
        string U_RevCode { get; set; }
        string U_WhsCode { get; set; }
        string U_RscTimeInSec { get; set; }
        double U_Quantity { get; set; }
        /// <summary>
        /// The same five parts, Material, Resources, FixOH, VarOH and Total, repeat under the ATL,
        /// LL, CA and TC prefixes, twenty cost doubles in all.
        /// </summary>
        double U_ATLMaterial { get; set; }
        double U_ATLResources { get; set; }
        double U_ATLFixOH { get; set; }
        double U_ATLVarOH { get; set; }
        double U_ATLTotal { get; set; }
        double U_LLMaterial { get; set; }
        double U_LLResources { get; set; }
        double U_LLFixOH { get; set; }
        double U_LLVarOH { get; set; }
        double U_LLTotal { get; set; }
        double U_CAMaterial { get; set; }
        double U_CAResources { get; set; }
        double U_CAFixOH { get; set; }
        double U_CAVarOH { get; set; }
        double U_CATotal { get; set; }
        double U_TCMaterial { get; set; }
        double U_TCResources { get; set; }
        double U_TCFixOH { get; set; }
        double U_TCVarOH { get; set; }
        double U_TCTotal { get; set; }
    }
}
