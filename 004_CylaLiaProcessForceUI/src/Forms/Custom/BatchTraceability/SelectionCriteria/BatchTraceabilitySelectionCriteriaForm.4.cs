/*
 * Sets up one form type from an XML layout. Initialization freezes the form, then in the finally
 * block shows it and unfreezes it, so the form ends up visible even when freezing throws. The
 * nested Controls, DataSources and ChooseFromLists classes have no members.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.SelectionCriteria
{
    [LoadForm(
        FormXml: @"UI/Forms/Custom/BatchTraceability/SelectionCriteria/DORBEFEN_BatchTraceabilitySelectionCriteriaForm.xml",
        FormTypesStr: new[] { "DORBEFEN_BTCr" }
        )]
    internal class BatchTraceabilitySelectionCriteriaForm : AbstractFormInitializer
    {
        public BatchTraceabilitySelectionCriteriaForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);               
            }
            catch (Exception e)
            {
                // The error is shown on the status bar and then registered, but not rethrown. The
                // finally block therefore still runs, and callers never see an initialization
                // failure.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
        #region Static Types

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



        #endregion
    }
}
