/*
 * Declares a batch template's header fields (code, name, template name and remarks) on an object
 * that also loads itself to and from a screen's form.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.BatchTemplate
{
    /// <summary>Batch template (UDO DORBEFEN_BatchTemplate, header DORBEFEN_OBTM).</summary>
    public interface IBatchTemplate : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_TemplateName { get; set; }
        string U_Remarks { get; set; }
    }
}
