/*
 * Declares the four header fields of an expiry date evaluation template, which
 * ExpiryDateEvalTemplate implements over table DORBEFEN_OEET; no line collections.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate
{
    /// <summary>Expiry date evaluation template (UDO DORBEFEN_EvalTemplate, header DORBEFEN_OEET).</summary>
    public interface IExpiryDateEvalTemplate : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_TemplateName { get; set; }
        string U_Remarks { get; set; }
    }
}
