/*
 * Declares the serial template's header fields as read-write properties, on top of the IUDOBean
 * and UIUDOBean contracts that any implementation must also meet.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.SerialTemplate
{
    /// <summary>Serial number template (UDO DORBEFEN_SerialTemplate, header DORBEFEN_OSTM).</summary>
    public interface ISerialTemplate : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_TemplateName { get; set; }
        string U_Remarks { get; set; }
    }
}
