/*
 * Sets up the costs-comparison form when it loads. InitializeForm freezes the form, creates a
 * costs-comparison document through the UDO factory, and passes that document and the form to
 * UDFInitializator.InitializeUserFields. It then shows and unfreezes the form. Exceptions are
 * reported through ExceptionHandler and are not rethrown. The finally block makes the form visible
 * and unfrozen whether setup succeeds or fails. The nested Controls, DataSources, ChooseFromLists
 * and ContextMenu classes declare no members.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.UI.Controls.DataMatrix;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Resizing;


namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    /// <summary>
    /// Unlike the overhead forms, this one is tied to a different set of licence types and opens
    /// from the "DORBEFEN_OCMP" menu entry.
    /// </summary>
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[] { "DORBEFEN_OCMP" }, RequiredLicenceType.Standard, RequiredLicenceType.Professional | RequiredLicenceType.Enterprise | RequiredLicenceType.Premium)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        // Hands the application to the base initializer; this class keeps no state of its own.
        public CostsComparisonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first stops the form redrawing during setup, and the matching
                // Freeze(false) sits in finally so the form is unfrozen even if this line or the
                // field setup throws.
                form.Freeze(true);
                // The factory is called with an empty first argument and its result is cast with
                // as. The form goes by ref, so the callee may swap the reference that the finally
                // block then shows and unfreezes.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison, ref form);
            }
            catch (Exception ex)
            {
                // The error is displayed instead of propagated, so the form-loading caller never
                // sees it and the form still opens.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and failure alike, so the form always ends visible and unfrozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Only a naming scope for the form's controls; it and its nested classes declare no
        // members.
        internal class Controls
        {
            public Controls()
            {
            }

            internal class BatchSizes
            {
                public BatchSizes()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        // Naming scope for data sources; declares no members.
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

        internal class ContextMenu
        {
            public ContextMenu()
            {
            }
        }
    }
}
