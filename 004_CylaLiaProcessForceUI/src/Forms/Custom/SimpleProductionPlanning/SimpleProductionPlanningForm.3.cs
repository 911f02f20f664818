/*
 * Sets up the simple production planning form on load. It opens the status tab first and then
 * binds the status matrix columns to the form's data table. Neither step freezes the form or
 * catches errors, so a missing item or column UID throws straight out of InitializeForm. The
 * nested classes hold only constructors here.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Controls.Managers;
using CylaLia.Core.UI.Controls.Wrappers;
using CylaLia.Core.UI.DataBinding;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.Teams;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using SAPbobsCOM;

using SAPbouiCOM;
using System.Data.Odbc;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SimpleProductionPlanning
{
    [LoadForm(@"UI/Forms/Custom/SimpleProductionPlanning/DORBEFEN_SimpleProductionPlanningForm.xml", new string[] { "DORBEFEN_23" }, RequiredLicenceType.ProcessForce)]
    internal class SimpleProductionPlanningForm : AbstractFormInitializer
    
    {
        public SimpleProductionPlanningForm(Application application)
                    : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {                     
            SelectDefaultFolder(form);
            BindStatusDataTable(form);
        }

        // The status tab is the only folder chosen, whatever folder the XML marks.
        private void SelectDefaultFolder(Form form)
        {
            ((Folder)form.Items.Item("sppStsTab").Specific).Select();
        }

        // Binds seven matrix columns to the data table statusDt, each to a data table column with
        // the same name as the matrix column UID, so renaming one side means renaming the other.
        // Nothing here creates statusDt or its columns, so they must already exist on the form
        // before this runs.
        private void BindStatusDataTable(Form form)
        {
            Matrix matrix = (Matrix)form.Items.Item("sppStsMtx").Specific;
            matrix.Columns.Item("rowNoCol").DataBind.Bind("statusDt", "rowNoCol");
            matrix.Columns.Item("morDcECol").DataBind.Bind("statusDt", "morDcECol");
            matrix.Columns.Item("morItCCol").DataBind.Bind("statusDt", "morItCCol");
            matrix.Columns.Item("morStsCol").DataBind.Bind("statusDt", "morStsCol");
            matrix.Columns.Item("oprCodCol").DataBind.Bind("statusDt", "oprCodCol");
            matrix.Columns.Item("oprAsgCol").DataBind.Bind("statusDt", "oprAsgCol");
            matrix.Columns.Item("oprDatCol").DataBind.Bind("statusDt", "oprDatCol");
        }

        internal class Controls
        {
            public Controls() { }

            internal class StatusMatrixColumns
            {
                public StatusMatrixColumns() { }
            }

            internal class OperationsMatrixColumns
            {
                public OperationsMatrixColumns() { }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }

            internal class DataTables
            {
                public DataTables() { }

                internal class StatusDataTableColumns
                {
                    public StatusDataTableColumns() { }
                }
            }
        }
    }
}
