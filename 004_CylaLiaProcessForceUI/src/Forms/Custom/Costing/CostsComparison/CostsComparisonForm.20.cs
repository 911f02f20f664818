/*
 * Sets up the costs comparison form when it loads. While the form is frozen, it creates a costs
 * comparison document through the UDO factory and passes that document with the form to
 * UDFInitializator, which initializes user fields on the form. Any exception is reported through
 * ExceptionHandler. The finally block shows and unfreezes the form whether or not setup failed.
 * The nested Controls, DataSources, ChooseFromLists and ContextMenu classes declare no members.
 */
using System;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    /// <summary>
    /// Binds this initializer to its XML layout and the "DORBEFEN_OCMP" identifier, and lists the
    /// ProductionManagement and CostAccounting licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml",
        new[] { "DORBEFEN_OCMP" }, types: new[] { RequiredLicenceType.ProductionManagement, RequiredLicenceType.CostAccounting })]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // The `as` cast yields null instead of throwing when the created object does not
                // implement ICostsComparison.
                var document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;

                // The form is passed by ref, so the initializer may replace the reference, and the
                // finally block then works on the replaced form.
                UDFInitializator.InitializeUserFields(document, ref form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even after an exception, so Freeze(false) stays paired with the earlier
                // Freeze(true).
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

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
