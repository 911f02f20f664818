/*
 * Registers a form whose layout is loaded from an XML file under its code constant, for Simple or
 * Professional licences, and prepares its grid when the form opens. InitializeForm gets the "Data"
 * data table and the grid, adds user-defined field columns, points the form's settings at the grid
 * and appends one row. Any exception is shown through ExceptionHandler, and the finally block then
 * makes the form visible and unfreezes it.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.DTO.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm(Code, @"UI/Forms/Custom/MORScheduleResults/AddRowsForm.xml", new[] { Code, },
        RequiredLicenceType.Simple, RequiredLicenceType.Professional
    )]
    public class AddRowsForm : AbstractFormInitializer
    {
        public const string Code = "DORBEFEN_ADDMORROWS";

        public AddRowsForm(Application application) : base(application)
        { }

        public override void InitializeForm(Form form)
        {
            try
            {
                var dt = form.DataSources.DataTables.Item("Data");
                var gridItem = form.Items.Item("AddRowGrd");
                var gridSpecific = (Grid)gridItem.Specific;
                // Adds the manufacturing order user-defined field columns to the grid, read from
                // the DORBEFEN_OMOR table.
                UDFInitializator.InitializeDataTableUserFieldsHeader<IManufacturingOrder>(ref form, "AddRowGrd", "DORBEFEN_OMOR");
                // Points the form's settings at the grid so that they apply to it.
                form.Settings.MatrixUID = "AddRowGrd";
                // Appends one empty row to the Data table, so the grid opens with a row.
                dt.Rows.Add();


            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even when setup throws, so the form is still shown and unfrozen, possibly
                // with a partly prepared grid.
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
