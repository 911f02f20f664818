using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.GpsAttributes.Components;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm("DORBEFEN_ADDMORROWS", "UI/Forms/Custom/MORScheduleResults/AddRowsForm.xml", new string[1] { "DORBEFEN_ADDMORROWS" }, RequiredLicenceType.ProcessForceManufacturing)]
    public class AddRowsForm : AbstractFormInitializer
    {

        public AddRowsForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // The manufacturing order is created only to read its user-defined fields, which
                // become the grid's columns from table DORBEFEN_OMOR; it must run before the blank
                // row is added so the row gets those columns.
                UDFInitializator.InitializeDataTableUserFieldsHeader(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder) as IManufacturingOrder, ref form, "AddRowGrd", "DORBEFEN_OMOR");
                // Adds one blank row so the user can start typing at once.
                form.DataSources.DataTables.Item("Data").Rows.Add();
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception Ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                // In finally so the form is shown and unfrozen even when setup throws; skipping
                // Freeze(false) would leave it unable to redraw.
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
