/*
 * Declares the shift's five header fields as read-write string properties, on top of the IUDOBean
 * and UIUDOBean contracts its implementation must also meet.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Shift
{
    /// <summary>Shift (UDO and header DORBEFEN_OSHF).</summary>
    public interface IShift : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ShfCode { get; set; }
        string U_ShfName { get; set; }
        string U_ShfRemarks { get; set; }
    }
}
