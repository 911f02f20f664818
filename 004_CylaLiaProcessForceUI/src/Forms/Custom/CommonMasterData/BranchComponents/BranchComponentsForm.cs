/*
 * Fills a form's matrix with the branches returned by a query on the OBPL table, showing each
 * branch's main and disabled flags and its default and default-final components. InitializeForm
 * freezes the form and calls LoadData. LoadData fills the "Data" data table row by row and then
 * pushes it into the "DataMtx" matrix. Whatever happens, the form is then shown and unfrozen. If
 * the query returns no branches, LoadData returns false, and the form is closed with a translated
 * warning in the status bar.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.BranchComponents
{
    /// <summary>
    /// Binds this initializer to the form type and XML layout named here, together with the listed
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_BranchComp"
        , "UI/Forms/Custom/CommonMasterData/BranchComponents/BranchComponentsForm.xml"
        , new[] { "BranchComp" }
        , RequiredLicenceType.CommonMasterData
        , RequiredLicenceType.ProcessForce)]
    internal class BranchComponentsForm : AbstractFormInitializer
    {
        public BranchComponentsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Translation key for the warning shown when the query finds no branches.
            const string insuffientDataMessage = "BranchComponents_NoBranchesAreDefinedInTheSystem";

            // Starts as true because an exception in LoadData leaves it unchanged, so errors are
            // reported without also closing the form; only an explicit false return closes it.
            var customerErrorMessage = true;
            try
            {
                form.Freeze(true);
                customerErrorMessage = LoadData(form);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs in finally so the form is shown and its freeze released even after an
                // error; a frozen form would not repaint.
                form.VisibleEx = true;
                form.Freeze(false);
                if (!customerErrorMessage)
                {
                    // The form is closed only after being unfrozen, and the warning goes to the
                    // application status bar because the form is gone.
                    form.Close();
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage(insuffientDataMessage),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
            }
        }

        private bool LoadData(Form form)
        {
            // Each COM wrapper is kept in its own variable so the finally block can release it
            // individually.
            DataSource dataSource = null;
            DataTables dataTables = null;
            DataTable dataTable = null;
            DataRows dataRows = null;

            Items items = null;
            Item gridItem = null;
            Matrix grid = null;

            Item infoLabelItem = null;
            StaticText infoLabel = null;

            dataSource = form.DataSources;
            dataTables = dataSource.DataTables;
            dataTable = dataTables.Item("Data");
            dataRows = dataTable.Rows;

            items = form.Items;

            gridItem = items.Item("DataMtx");
            grid = gridItem.Specific as Matrix;

            infoLabelItem = items.Item("InfoLbl");
            infoLabel = infoLabelItem.Specific as StaticText;
            try
            {
                infoLabel.Caption = Translation.GetTranslatedMessage("BranchComponents_InformationLabel");
                var QM = new QueryManager();
                QM.SimpleTableName = "OBPL";
                QM.SetSimpleResultFields(new[] { "BPLId", "BPLName", "MainBPL", "Disabled", "U_DefaultComp", "U_DefaultFinalComp" });
                // The empty parameter string runs the simple query with no extra condition; the
                // using block disposes the recordset before the matrix is loaded.
                using (var rs = QM.ExecuteSimpleParameters(""))
                {
                    var rsCount = rs.RecordCount;
                    // With no rows, returning false skips loading the matrix, but the finally
                    // block still releases the COM objects.
                    if (rsCount == 0)
                        return false;
                    for (var x = 0; x < rsCount; x++)
                    {
                        // Appends the row that index x then addresses, so the data table row index
                        // and the recordset position stay in step.
                        dataRows.Add();

                        var mainBranch = rs.Fields.Item("MainBPL").Value.ToString();
                        var disabled = rs.Fields.Item("Disabled").Value.ToString();

                        // RowNo is one-based for display, so the first branch (x = 0) gets 1 and
                        // the third gets 3.
                        dataTable.SetValue("RowNo", x, x + 1);
                        dataTable.SetValue("BranchId", x, rs.Fields.Item("BPLId").Value.ToString());
                        dataTable.SetValue("BranchName", x, rs.Fields.Item("BPLName").Value.ToString());
                        // An empty flag value is shown as "N" so the column always holds a
                        // Y/N-style value.
                        dataTable.SetValue("IsMain", x, string.IsNullOrEmpty(mainBranch) ? "N" : mainBranch);
                        dataTable.SetValue("IsDisabled", x, string.IsNullOrEmpty(disabled) ? "N" : disabled);
                        dataTable.SetValue("Component", x, rs.Fields.Item("U_DefaultComp").Value.ToString());
                        dataTable.SetValue("FComponent", x, rs.Fields.Item("U_DefaultFinalComp").Value.ToString());
                        // Advances the recordset; without this step every row would repeat the
                        // first branch.
                        rs.MoveNext();
                    }
                }

                // Copies the whole data table into the matrix once all rows are filled.
                grid.LoadFromDataSourceEx(false);
                return true;
            }
            finally
            {
                // Releases the wrappers in reverse order of acquisition, child objects before
                // their parents.
                Memory.ReleaseComObject(infoLabel);
                Memory.ReleaseComObject(infoLabelItem);
                Memory.ReleaseComObject(grid);
                Memory.ReleaseComObject(gridItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }
        }


        // These nested classes define no members in this file.
        internal class Controls
        {
            public Controls()
            {
            }

            internal class Data
            {
                public Data()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }


        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class DataTables
            {
                public DataTables()
                {
                }

                internal class Data
                {
                    public Data()
                    {
                    }

                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }

                internal class Header
                {
                    public Header()
                    {
                    }
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
