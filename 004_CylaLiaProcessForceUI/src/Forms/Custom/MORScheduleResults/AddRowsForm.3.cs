/*
 * Builds the add-rows dialog that the LoadForm attribute ties to its menu and action uid and XML
 * layout. On load it passes a new open manufacturing-order document and the "AddRowGrd" grid id to
 * UDFInitializator, adds one row to the "Data" table, and sets OK mode. Any error goes to the
 * shared exception handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Application;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm(MenuUid: "DORBEFEN_ADDMORROWS",
            XmlFile: @"UI/Forms/Custom/MORScheduleResults/AddRowsForm.xml",
            ActionUids: new string[] { "DORBEFEN_ADDMORROWS" })]
    public class AddRowsForm : AbstractFormInitializer
    {
        public AddRowsForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Freezing stops repaints while the grid is changed; the finally block always undoes
            // it.
            form.Freeze(true);
            try
            {
                UDFInitializator.InitializeDataTableUserFieldsHeader(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OpenManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder,
                    ref form,
                    "AddRowGrd",
                    "DORBEFEN_OMOR");
                // Seeds the table with a single empty row for the user to fill.
                form.DataSources.DataTables.Item("Data").Rows.Add(1);
                // A form opened in view mode keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                global::CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // In finally, so a failed setup still leaves the form visible and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
