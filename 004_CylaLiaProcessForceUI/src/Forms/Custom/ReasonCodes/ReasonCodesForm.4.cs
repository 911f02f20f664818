/*
 * Links this form class to ReasonCodesForm.xml through LoadForm, with the DORBEFEN_79 string and
 * two licence values, and passes the SAP Business One application to the base initializer.
 */
using System;
using CylaLia.ProcessForce.ARLogic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Constants;
using CylaLia.Core.UI.Forms.Utils;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonCodes
{
    [LoadForm("UI/Forms/Custom/ReasonCodes/ReasonCodesForm.xml", new String[] { "DORBEFEN_79" }, RequiredLicenceType.DORBEFEN_79_E, RequiredLicenceType.DORBEFEN_79_R)]
    class ReasonCodesForm : AbstractFormInitializer
    {
        public ReasonCodesForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        // Adds no setup steps of its own.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
