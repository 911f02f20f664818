/*
 * Links this form class to ReasonGroupsForm.xml through LoadForm, with the DORBEFEN_80 string and
 * two licence values, and passes the SAP Business One application to the base initializer.
 */
using System;
using CylaLia.ProcessForce.ARLogic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Constants;
using CylaLia.Core.UI.Forms.Utils;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonGroups
{
    [LoadForm("UI/Forms/Custom/ReasonGroups/ReasonGroupsForm.xml", new String[] { "DORBEFEN_80" }, RequiredLicenceType.DORBEFEN_80_E, RequiredLicenceType.DORBEFEN_80_R)]
    class ReasonGroupsForm : AbstractFormInitializer
    {
        public ReasonGroupsForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        // Adds no setup steps of its own.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
