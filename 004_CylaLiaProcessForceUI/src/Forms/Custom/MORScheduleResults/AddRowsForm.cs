/*
 * Prepares a form for adding rows: the grid is built from a blank manufacturing order, the Data
 * table gets one empty row, and the mode is set, all while redraws are suspended.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;
using static CylaLia.ProcessForce.API.UI.Tools.FormControlsManipulator;
using static CylaLia.ProcessForce.API.UI.Tools.UDFInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm("DORBEFEN_ADDMORROWS", "UI/Forms/Custom/MORScheduleResults/AddRowsForm.xml", new string[] { "DORBEFEN_ADDMORROWS" }, RequiredLicenceType.Scheduling, RequiredLicenceType.Standard)]
    public class AddRowsForm : AbstractFormInitializer
    {
        public AddRowsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws while columns and rows are added; the finally block
                // unfreezes and shows the form even if a step throws.
                form.Freeze(true);
                var headerUDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MO) as IManufacturingOrder;
                // The grid columns come from the user fields of a blank manufacturing order, read
                // against the DORBEFEN_OMOR table.
                InitializeDataTableUserFieldsHeader(headerUDOBean, ref form, "AddRowGrd", ("DORBEFEN_OMOR"));
                // Adds exactly one blank row, so the user starts with a single editable line.
                form.DataSources.DataTables.Item("Data").Rows.Add(1);
                // A form opened read-only stays in view mode; any other mode becomes OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // The error is registered and shown rather than rethrown, so the form still opens.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
