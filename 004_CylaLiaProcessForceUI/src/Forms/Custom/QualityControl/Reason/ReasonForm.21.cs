/*
 * Ties a SAP Business One UI form, named in the LoadForm attribute together with an XML layout
 * path, to an initializer that only freezes the form, reports any failure through the status bar
 * and the error handler, and then shows and unfreezes it. The nested Controls, DataSources,
 * UserDataSources and ChooseFromLists classes have no members yet.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.DI.Database.Prototypes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Components.EmbeddedWindow;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    [LoadForm("DORBEFEN_Reason",
        "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml",
        new string[] { "DORBEFEN_44" })]
    internal class ReasonForm : AbstractFormInitializer
    {
        public ReasonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze(true) suspends screen updates, so later setup steps added to this try
                // block would not repaint the form one by one.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The finally block runs whether Freeze(true) succeeded or threw, so in both cases
                // the form is made visible and then Freeze(false) is called.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
