/*
 * Prepares the resource calendar tool form. It resets the Resources data table to one numbered
 * row, binds the Resources matrix columns to that table and loads it, then enlarges the form so it
 * is never smaller than its original XML size. Helper failures are rethrown with a prefixed
 * message and caught in InitializeForm, which reports them and still shows and unfreezes the form.
 */
using System;

using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;

using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarTool {
    /// <summary>
    /// SAP B1 Form Class
    /// </summary>
    [LoadForm("DORBEFEN_RscCalTool", "UI/Forms/Custom/Calendars/ResourceCalendarTool/DORBEFEN_ResourceCalendarToolForm.xml", new[] { "DORBEFEN_RSCLT" }, RequiredLicenceType.Resource_Calendar_Tool, RequiredLicenceType.ResourceCalendar)]
    class ResourceCalendarToolForm : Core.UI.Forms.AbstractFormInitializer {
        #region ctor
        public ResourceCalendarToolForm(SAPbouiCOM.Application application) : base(application) { }
        #endregion

        #region OnInitializeForm
        public override void InitializeForm(SAPbouiCOM.Form form) {
            try {
                form.Freeze(true);

                // The table must be filled before the matrix is bound and loaded, because
                // LoadFromDataSourceEx reads the table's current rows.
                InitializeDataTable(form);
                InitializeMatrix(form);

                form.Freeze(true);
                // Each dimension is clamped from below to the size from the form XML. With Height
                // 300 and originalXmlHeight 450 the form becomes 450 high, while a height of 500
                // is kept.
                int newHeigth = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int newWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(newWidth, newHeigth);
                form.Freeze(false);
            } catch (Exception e) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                form.Visible = true;
                form.Freeze(false);
            }
        }
        #endregion

        #region InitializeDataTable
        private void InitializeDataTable(SAPbouiCOM.Form form) {
            try {
                var dt = form.DataSources.DataTables.Item("Resources");
                // Clearing first means the table always ends with exactly one row whose RowNo is
                // 1, however many rows it held before.
                dt.Rows.Clear();
                dt.Rows.Add(1);
                dt.SetValue("RowNo", 0, 1);
            } catch (Exception e) {
                // The original exception is kept as InnerException while its message is prefixed.
                // InitializeForm catches the new exception and displays and registers it.
                throw new Exception(string.Format("An unexpected error occurred: {0}", e.Message), e);
            }
        }
        #endregion

        #region InitializeMatrix
        private void InitializeMatrix(SAPbouiCOM.Form form) {
            try {
                var matrix = form.Items.Item("Resources").Specific as Matrix;
                // Each column is bound to the Resources table column of the same name. The matrix
                // column UIDs and the data table column names must therefore stay in step.
                matrix.Columns.Item("RowNo").DataBind.Bind("Resources", "RowNo");
                matrix.Columns.Item("IsChecked").DataBind.Bind("Resources", "IsChecked");
                matrix.Columns.Item("RscDbCode").DataBind.Bind("Resources", "RscDbCode");
                matrix.Columns.Item("RscCode").DataBind.Bind("Resources", "RscCode");
                matrix.Columns.Item("RscName").DataBind.Bind("Resources", "RscName");
                matrix.Columns.Item("RscGrpName").DataBind.Bind("Resources", "RscGrpName");
                matrix.LoadFromDataSourceEx(false);
            } catch (Exception e) {
                throw new Exception(string.Format("An unexpected error occurred: {0}", e.Message), e);
            }
        }
        #endregion

        #region Item UIDs

        // Nested classes mirror the form's matrix, data table, user data sources and
        // choose-from-lists. As shown, they carry only constructors.
        internal class Controls {
            public Controls() { }

            internal class Resources {
                public Resources() { }

                internal class Columns {
                    public Columns() { }
                }
            }
        }
        internal class DataSources {
            public DataSources() { }

            internal class DataTables {
                public DataTables() { }

                internal class Resources {
                    public Resources() { }

                    internal class Columns {
                        public Columns() { }
                    }
                }
            }

            internal class UserDataSources {
                public UserDataSources() { }

                internal class Header {
                    public Header() { }
                }
            }
        }
        internal class ChooseFromLists {
            public ChooseFromLists() { }
        }
        #endregion
    }
}
