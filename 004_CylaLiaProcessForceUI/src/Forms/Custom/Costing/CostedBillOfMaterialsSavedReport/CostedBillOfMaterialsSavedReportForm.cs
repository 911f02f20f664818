/*
 * Prepares the saved costed bill of materials report form while the form is frozen. It creates a
 * costed bill of materials document through the UDO factory, sets the form's report type from its
 * TypeEx, and passes the document and form to UDFInitializator. Exceptions are shown through
 * ExceptionHandler. The finally block always shows and unfreezes the form.
 */
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Messaging;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.UI.Tools;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    /// <summary>
    /// Registers this initializer for the DORBEFEN_CBMRep form type, loaded from the given XML layout,
    /// and requires the Process or View licence.
    /// </summary>
    [LoadForm("DORBEFEN_CBMRep", "UI/Forms/Custom/Costing/CostedBillOfMaterialsSavedReport/CostedBillOfMaterialsSavedReportForm.xml", new string[] { "DORBEFEN_CBMSR" }, RequiredLicenceType.Process, RequiredLicenceType.View)]
    internal class CostedBillOfMaterialsSavedReportForm : AbstractFormInitializer
    {
        public CostedBillOfMaterialsSavedReportForm(Application application) : base(application)
        {
        }

        // The three steps run in order inside one try, so a failure in an earlier step skips the
        // later ones.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The document object is used here only as the input that
                // UDFInitializator.InitializeUserFields reads for the form.
                ICostedBillOfMaterials costedBillOfMaterial = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostedBillOfMaterials);
                // The report type is looked up with the form's TypeEx and the "ProcessForce" key.
                form.ReportType = ReportTypeTools.GetReportType("", form.TypeEx, "ProcessForce");
                // The form is passed by ref, so after this call the variable may refer to a
                // different form object than before.
                UDFInitializator.InitializeUserFields(costedBillOfMaterial, ref form);
            }
            catch (Exception ex)
            {
                // The error is displayed and not rethrown, so the finally block still makes the
                // form visible.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Making the form visible before unfreezing it means the form appears after all
                // changes made under the freeze.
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
