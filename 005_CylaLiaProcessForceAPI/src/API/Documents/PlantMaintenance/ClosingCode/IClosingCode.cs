/*
 * Declares the closing code's four fields on top of IUDOBean and UIUDOBean, so callers can use
 * ClosingCode through the interface.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.ClosingCode
{
    /// <summary>Closing code (UDO DORBEFEN_CloseCode, header DORBEFEN_OCCD).</summary>
    public interface IClosingCode : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ClosingCodeName { get; set; }
        ClosingCodeType U_Type { get; set; }
    }
}
