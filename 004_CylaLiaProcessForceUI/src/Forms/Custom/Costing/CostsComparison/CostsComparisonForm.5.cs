/*
 * Sets up the costs comparison form when it is loaded. The attribute ties the form identifier to
 * its XML layout, a one-entry string array and two licence types. InitializeForm freezes the form,
 * adds user-defined fields taken from a new, empty costs comparison document, then shows and
 * unfreezes it. The nested classes declare no members and only form a name tree.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new[] { "DORBEFEN_OCMP" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.AllCosts)]

    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // The factory gets an empty string and the costs comparison object type. The `as`
                // cast yields null instead of throwing if the result does not implement
                // ICostsComparison. The form is passed by ref, so the initializer may replace the
                // reference.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison, ref form);
            }
            catch (Exception e)
            {
                // Errors are registered and displayed rather than rethrown to the caller of
                // InitializeForm.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs on success and on failure alike, so an error in field setup does not leave
                // the form hidden or frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // These classes hold no constants or members; they only give the path
        // Controls.BatchSizes.Columns.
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
