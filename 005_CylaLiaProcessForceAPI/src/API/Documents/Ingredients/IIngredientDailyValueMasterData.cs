/*
 * Declares the ingredient daily value master record of table DORBEFEN_OIDV and its ingredient
 * lines in DORBEFEN_IDV1. Each line gives an ingredient code, a daily value with its unit, and
 * remarks.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>Ingredient daily values (UDO and table DORBEFEN_OIDV).</summary>
    public interface IIngredientDailyValueMasterData : IUDOBean, UIUDOBean
    {
        void Clone();
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Name { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// Get-only: callers add and change lines through this collection but cannot replace it.
        /// </summary>
        IIngredientDailyValueMasterDataIngredients Ingredients { get; }
    }

    /// <summary>Ingredients lines (table DORBEFEN_IDV1); as a collection, the current line.</summary>
    public interface IIngredientDailyValueMasterDataIngredients : IUDOChildBean, IEnumerable<IIngredientDailyValueMasterDataIngredients>
    {
        string U_IdgCode { get; set; }
        /// <summary>
        /// A double, read together with U_Uom as the unit it is given in.
        /// </summary>
        double U_DailyValue { get; set; }
        string U_Uom { get; set; }
        string U_Remarks { get; set; }
    }
}
