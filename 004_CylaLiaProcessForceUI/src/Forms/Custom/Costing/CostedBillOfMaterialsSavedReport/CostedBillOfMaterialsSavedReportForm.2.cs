/*
 * Initializes the saved costed bill of materials report form. It creates a costed bill of
 * materials document through Factory.UdoFactoryClass and sets the form's report type from
 * ReportTypeTools, using the form's TypeEx and "ProcessForce". It then has UDFInitializator set up
 * user fields on the form from that document. Errors are registered and displayed, and the form is
 * shown and unfrozen in every case.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Databinding;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Events;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Data;
using CylaLia.ProcessForce.Data.Production;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    /// <summary>
    /// Registered for DORBEFEN_CBMSR and gated on the Costing licence alone.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Costing/CostedBillOfMaterialsSavedReport/CostedBillOfMaterialsSavedReportForm.xml", new[] { "DORBEFEN_CBMSR" }, RequiredLicenceType.Costing, RequiredLicenceType.None)]
    internal class CostedBillOfMaterialsSavedReportForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsSavedReportForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // The document serves here only as the source for user-field setup. It stays a
                // local and is not stored on the initializer.
                ICostedBillOfMaterials costedBom = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);

                // The report type is set before the user fields, so a failure in this lookup skips
                // UDF initialization entirely.
                form.ReportType = ReportTypeTools.GetReportType("", form.TypeEx, "ProcessForce");

                // The form is passed by ref, so InitializeUserFields can replace the reference.
                // VisibleEx and Freeze in finally then act on whatever form holds at that point.
                UDFInitializator.InitializeUserFields(costedBom, ref form);

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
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
