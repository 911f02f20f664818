/*
 * Sets up a Business One form whose type identifier, XML layout and licence types are declared in
 * an attribute. Its initializer only freezes the form, reports any error, and then shows and
 * unfreezes it. The nested holder classes contain nothing but empty constructors.
 */
using CylaLia.ProcessForce.CostAccounting.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.SelectionCriteria
{
    /// <summary>
    /// Ties the form type identifier to its XML layout file and names two required licence types.
    /// </summary>
    [LoadForm("DORBEFEN_BTCr", "UI/Forms/Custom/BatchTraceability/SelectionCriteria/DORBEFEN_BatchTraceabilitySelectionCriteriaForm.xml", new string[] { "DORBEFEN_BTCr" }, RequiredLicenceType.Traceability, RequiredLicenceType.Standard)]
    internal class BatchTraceabilitySelectionCriteriaForm : AbstractFormInitializer
    {
        public BatchTraceabilitySelectionCriteriaForm(Application application)
            : base(application)
        {
        }

        // The finally block runs even when Freeze(true) throws, so the form is always made visible
        // and unfrozen rather than left hidden or frozen.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The error goes both to the status bar for the user and to the central handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Like DataSources and ChooseFromLists, this class has no members beyond its constructor.
        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
