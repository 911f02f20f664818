/*
 * Prepares the saved costed bill of materials report form as it opens. While drawing is frozen, it
 * creates a document object of the saved-report object type. It sets the form's report type from
 * the form's type, then passes that document to UDFInitializator to set up user-defined fields on
 * the form. Errors go to ExceptionHandler, and the form is shown and unfrozen in every case.
 */
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    /// <summary>
    /// Opens for the DORBEFEN_CBMSR form type and needs at least a ProcessForce read-only licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostedBillOfMaterialsSavedReport/CostedBillOfMaterialsSavedReportForm.xml", new string[] { "DORBEFEN_CBMSR" }, RequiredLicenceType.ProcessForceReadonlyUser)]
    internal class CostedBillOfMaterialsSavedReportForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsSavedReportForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // This document serves here only as the source handed to the user field setup
                // below.
                ICostedBillOfMaterials product = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OBillOfMaterialsSavedReport);
                // The report type is looked up from the form's TypeEx together with the
                // "ProcessForce" name.
                form.ReportType = ReportTypeTools.GetReportType("", form.TypeEx, "ProcessForce");
                // The form is passed by ref, so the callee may replace the reference, and the
                // finally block then acts on whatever form it leaves.
                UDFInitializator.InitializeUserFields((IUDOBean)product, ref form);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Shows the form even when setup threw, so the error display and the form are both
                // reachable.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            internal class Lines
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
                internal class Header
                {
                }
            }
        }

        internal class ContextMenu
        {
        }
    }
}
