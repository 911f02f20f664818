/*
 * Registers and prepares the costs comparison form, which is loaded from an XML layout. The
 * LoadForm attribute ties the form to its layout file, one object type code and two licence types.
 * When the form opens, InitializeForm freezes it, asks the UDO factory for an empty costs
 * comparison document, and hands that document with the form to the user-field initializer. Any
 * exception is reported and then swallowed, and the form is made visible and unfrozen in every
 * case. The nested classes have no members here and only group the form's identifiers by area.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.UDO;
using CylaLia.Core.Attributes;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.UI.Reports.SimpleSQLReport;
using System;
using System.Data;
using IMenuEvent = CylaLia.Core.UI.Events.IMenuEvent;
using CylaLia.ProcessForce.UI.Forms.Custom.Shared;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BaseDocument;
using CylaLia.ProcessForce.UI.Formatting.Cells;
using CylaLia.ProcessForce.API.UI.Forms;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.API.Settings;
using CylaLia.ProcessForce.DTO;
using CylaLia.ProcessForce.API.Items.Text;
using CylaLia.Core.Forms;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Matrix;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.BillOfMaterial;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.BatchSize;
using CylaLia.ProcessForce.API.Documents.Ext;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Settings.Setup;
using CylaLia.ProcessForce.API.Settings.Setup.cForms.CostsComparison;
using CylaLia.ProcessForce.API.UI.Forms.ChooseFromLists;
using CylaLia.ProcessForce.API.UI.ReportInfo;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.AddOnInstaller.Tools;
using CylaLia.ProcessForce.Database.Settings.Setup.cForms.UFColumns;
using CylaLia.ProcessForce.UI.Formatting;
using FileType = CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.FileType;
using DataTable = System.Data.DataTable;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new[] { "DORBEFEN_OCMP" }
          , RequiredLicenceType.CostingOverheadCosts, RequiredLicenceType.Costing)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(Application application) : base(application)
        {
        }

        // The form is passed in already created, and this method runs the one-time setup on it
        // before the user sees it.
        public override void InitializeForm(Form form)
        {
            try
            {

                // Freezing stops the client from redrawing after each change while user fields are
                // added, and it is undone in the finally block so the form is never left frozen.
                form.Freeze(true);
                // The empty document only gives the initializer the costs comparison's user-field
                // definitions. The as cast yields null if the factory returns an object of another
                // type, and that null is what the initializer would receive.
                UDFInitializator.InitializeUserFields(CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as
                        ICostsComparison
              , ref form);
            }
            catch (Exception ex)
            {
                // The error is shown and logged but not rethrown, so a failed user-field setup
                // still leaves a usable, visible form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This runs in finally so the form appears even when initialization failed;
                // without it a failed setup would leave an invisible form open.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // These are empty containers for control identifiers, split by area: the batch sizes
        // control with its columns, data sources, choose-from lists and context menu entries.
        internal class Controls
        {
            internal class BatchSizes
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
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class ContextMenu
        {
        }
    }
}
