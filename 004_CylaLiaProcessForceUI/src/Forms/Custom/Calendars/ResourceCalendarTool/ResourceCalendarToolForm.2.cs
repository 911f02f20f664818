/*
 * Prepares the resource calendar tool form. It resets the Resources data table to a single row
 * numbered 1, binds six matrix columns to the same-named columns of that table and loads the
 * matrix from it. It then resizes the form so it is at least as large as originalXmlWidth and
 * originalXmlHeight. Each helper wraps its failure in a new exception, which InitializeForm
 * reports, registers and swallows, so the form is still shown and unfrozen in finally.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using CylaLia.Core.DI;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendarTool;
using CylaLia.ProcessForce.API.UI.Tools;
using DManager = CylaLia.Core.DocumentsManagement.DocumentsManager;
using Task = System.Threading.Tasks.Task;
using ModelClass = UI.ResourceCalendarChart.Model.WorkingTime;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarTool
{
    /// <summary>
    /// Form type "DORBEFEN_RSCLT" needs the Resource licence type.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/Calendars/ResourceCalendarTool/DORBEFEN_ResourceCalendarToolForm.xml", new string[] { "DORBEFEN_RSCLT" }, RequiredLicenceType.Resource)]
    internal class ResourceCalendarToolForm : AbstractFormInitializer
    {
        public ResourceCalendarToolForm(SAPbouiCOM.Application application) : base(application)
        {

        }
        // The data table must be filled before InitializeMatrix loads the matrix from it, so
        // swapping these two calls would load the matrix before its row exists.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The matching Freeze(false) is in finally and runs even after an exception.
                form.Freeze(true);
                this.InitializeDataTable(form);
                this.InitializeMatrix(form);
                // A second freeze and unfreeze pair wraps only the resize.
                form.Freeze(true);
                // Uses the larger value in each dimension. For example, a width of 300 with
                // originalXmlWidth 450 becomes 450, and a width of 700 stays 700. The form is
                // never shrunk.
                int requiredHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int requiredWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(requiredWidth, requiredHeight);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                // A helper's wrapped exception arrives here, so the status bar shows ex.Message
                // with the "An unexpected error occurred:" prefix added by the helper.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Leaves the table with exactly one row, whatever it held before.
        private void InitializeDataTable(Form form)
        {
            try
            {
                SAPbouiCOM.DataTable table = form.DataSources.DataTables.Item("Resources");
                // Clearing first means that running this again still yields one row, not an extra
                // row on top of old ones.
                table.Rows.Clear();
                table.Rows.Add(1);
                // Row index 0 gets RowNo 1, so the display number is one-based while the index is
                // zero-based.
                table.SetValue("RowNo", 0, 1);
            }
            catch (Exception ex)
            {
                // Wraps the exception and keeps the original as InnerException. The caller's catch
                // reports it.
                throw new Exception($"An unexpected error occurred: {ex.Message}", ex);
            }
        }

        // Binds each column to the Resources column with the same name. The data table and the
        // matrix item are both called "Resources".
        private void InitializeMatrix(Form form)
        {
            try
            {
                Matrix matrix = form.Items.Item("Resources").Specific as Matrix;
                // Every bind is done before the load, so the loaded row shows in all six columns.
                matrix.Columns.Item("RowNo").DataBind.Bind("Resources", "RowNo");
                matrix.Columns.Item("IsChecked").DataBind.Bind("Resources", "IsChecked");
                matrix.Columns.Item("RscDbCode").DataBind.Bind("Resources", "RscDbCode");
                matrix.Columns.Item("RscCode").DataBind.Bind("Resources", "RscCode");
                matrix.Columns.Item("RscName").DataBind.Bind("Resources", "RscName");
                matrix.Columns.Item("RscGrpName").DataBind.Bind("Resources", "RscGrpName");
                // Copies the table's single row into the matrix.
                matrix.LoadFromDataSourceEx(false);
            }
            catch (Exception ex)
            {
                // Same wrapping as in InitializeDataTable. InitializeForm's catch handles it.
                throw new Exception($"An unexpected error occurred: {ex.Message}", ex);
            }
        }

        // Nested holders for the matrix, its data table and header user data sources. They hold no
        // members here.
        internal class Controls
        {
            internal class Resources
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Resources
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
