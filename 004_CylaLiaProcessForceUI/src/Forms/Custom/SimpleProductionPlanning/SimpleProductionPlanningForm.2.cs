/*
 * Sets up the simple production planning form after it loads. The attribute ties the form type to
 * its XML layout and licence. InitializeForm then makes two calls on the same form object: it
 * opens the status tab, then binds the status matrix columns to a data table. The two steps share
 * no state besides the form itself. The nested classes hold no members in this code.
 */
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using DataTable = System.Data.DataTable;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms.ChooseFromListHandler;
using CylaLia.Core.UI.Forms.Events;
using CylaLia.Core.UI.Utilities;
using CylaLia.Core.UI.Utilities.Forms;
using CylaLia.ProcessForce.Api.Core;
using CylaLia.ProcessForce.Api.Exceptions;
using CylaLia.ProcessForce.ProductionPlanning.Model;
using CylaLia.ProcessForce.UI.Forms.Base;
using CylaLia.ProcessForce.Utilities;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SimpleProductionPlanning
{
    /// <summary>
    /// The attribute names the XML layout file to load and the single form type ID that this
    /// initializer serves.
    /// </summary>
    [LoadForm("UI/Forms/Custom/SimpleProductionPlanning/DORBEFEN_SimpleProductionPlanningForm.xml", new[]
    {
        "DORBEFEN_23"
    }, RequiredLicenceType.OperationsScheduler)]
    internal class SimpleProductionPlanningForm : AbstractFormInitializer
    {
        // Form type DORBEFEN_23 needs an Operations Scheduler licence.
        public SimpleProductionPlanningForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // The status folder is selected before binding, so the status tab is the one shown
            // when the form opens.
            SelectDefaultFolder(form);
            BindStatusDataTable(form);
        }

        private void SelectDefaultFolder(Form form)
        {
            (form.Items.Item("sppStsTab").Specific as Folder).Select();
        }

        private void BindStatusDataTable(Form form)
        {
            // Each of the seven matrix columns is bound to the column of the same name in the
            // statusDt data table. That table must therefore contain all seven names, and rows
            // filled into it then show in the matrix.
            var matrix = form.Items.Item("sppStsMtx").Specific as Matrix;
            matrix.Columns.Item("rowNoCol")
                  .DataBind.Bind("statusDt", "rowNoCol");
            matrix.Columns.Item("morDcECol")
                  .DataBind.Bind("statusDt", "morDcECol");
            matrix.Columns.Item("morItCCol")
                  .DataBind.Bind("statusDt", "morItCCol");
            matrix.Columns.Item("morStsCol")
                  .DataBind.Bind("statusDt", "morStsCol");
            matrix.Columns.Item("oprCodCol")
                  .DataBind.Bind("statusDt", "oprCodCol");
            matrix.Columns.Item("oprAsgCol")
                  .DataBind.Bind("statusDt", "oprAsgCol");
            matrix.Columns.Item("oprDatCol")
                  .DataBind.Bind("statusDt", "oprDatCol");
        }

        internal class Controls
        {
            internal class StatusMatrixColumns
            {
            }
            
            internal class OperationsMatrixColumns
            {
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }

            internal class DataTables
            {
                internal class StatusDataTableColumns
                {
                }
            }
        }
    }
}
