/*
 * Declares the forecast's header fields and its rows, which the Forecast class and its
 * ForecastRows child implement; each row interface is also an enumerable of itself.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.MRP.Forecast
{
    /// <summary>Forecast (UDO DORBEFEN_Forecast, header DORBEFEN_OMFC).</summary>
    public interface IForecast : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ForecastCode { get; set; }
        string U_ForecastName { get; set; }
        DateTime U_StartDate { get; set; }
        DateTime U_EndDate { get; set; }
        string U_OwnerCode { get; set; }
        ViewType U_View { get; set; }
        /// <summary>
        /// Rows has no setter, so lines are added and changed through the collection the header
        /// holds, not by replacing it.
        /// </summary>
        IForecastRows Rows { get; }
    }

    /// <summary>Rows lines (table DORBEFEN_MFC1); as a collection, the current line.</summary>
    public interface IForecastRows : IUDOChildBean, IEnumerable<IForecastRows>
    {
        string U_ItemCode { get; set; }
        string U_RevCode { get; set; }
        string U_BranchCode { get; set; }
        string U_WhsCode { get; set; }
        DateTime U_Date { get; set; }
        double U_Quantity { get; set; }
    }
}
