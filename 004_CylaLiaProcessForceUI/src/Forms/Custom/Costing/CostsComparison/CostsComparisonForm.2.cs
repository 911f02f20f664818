/*
 * Prepares the costs comparison form when it loads. While the form is frozen, it creates an empty
 * costs comparison document from the UDO factory and passes it, with the form, to the user-field
 * initializer. Any failure is reported through the exception handler. The form is then made
 * visible and unfrozen whether setup succeeded or not.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    /// <summary>
    /// Registers form type DORBEFEN_CostsComp for business object DORBEFEN_OCMP, needing the
    /// ProductionModule_v2 and Costing_v2 licences rather than the Core_v2 set used by the overhead
    /// forms.
    /// </summary>
    [LogAspect]
    [LoadForm("DORBEFEN_CostsComp", @"UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new[] { "DORBEFEN_OCMP" }, RequiredLicenceType.ProductionModule_v2, RequiredLicenceType.Costing_v2)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        // Passes the application object to the base initializer; this class keeps no state of its
        // own.
        public CostsComparisonForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // The form goes by ref, so the initializer may replace the reference that the
                // finally block later shows and unfreezes. The as cast yields null if the factory
                // returns a different type.
                UDFInitializator.InitializeUserFields(
                    Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison, ref form);
            }
            catch (Exception exceptionMessage)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exceptionMessage.Message, true, exceptionMessage);
            }
            finally
            {
                // Runs after both success and failure, so a setup error still leaves the form
                // visible and never leaves it frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // These nested classes have no members and act only as a naming hierarchy.
        internal class Controls
        {
            internal class BatchSizes
            {
                internal class Columns
                {
                }
            }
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

        internal class ContextMenu
        {
        }
    }
}
