/*
 * Sets up the saved costed bill-of-materials report form. While the form is frozen, it creates a
 * costed bill-of-materials document, sets the form's report type and adds user fields to the form
 * from that document. Errors are registered and shown, and in finally the form is made visible and
 * unfrozen.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.UI.Tools;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    /// <summary>
    /// The first licence argument joins two flags with a bitwise OR, so it names both ProcessForce
    /// and ValueAccounting.
    /// </summary>
    [LoadForm("DORBEFEN_CBMRep", "UI/Forms/Custom/Costing/CostedBillOfMaterialsSavedReport/CostedBillOfMaterialsSavedReportForm.xml", new string[] { "DORBEFEN_CBMSR" }, RequiredLicenceType.ProcessForce | RequiredLicenceType.ValueAccounting, RequiredLicenceType.ValueAccounting)]
    internal class CostedBillOfMaterialsSavedReportForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsSavedReportForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is created with an empty first argument and is used only below as
                // the source for InitializeUserFields.
                ICostedBillOfMaterials costedBillOfMaterials = UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
                // The report type is looked up from the form's TypeEx under the "ProcessForce"
                // name.
                form.ReportType = ReportTypeTools.GetReportType("", form.TypeEx, "ProcessForce");
                // The form is passed by ref, so the finally block works on whatever form reference
                // InitializeUserFields leaves behind.
                UDFInitializator.InitializeUserFields(costedBillOfMaterials, ref form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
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
