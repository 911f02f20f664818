/*
 * Fills an SAP Business One form that lists substitutes in a matrix. InitializeForm freezes the
 * form and then makes it visible. The static SetInformation puts a translated summary into the
 * info label. The static LoadData writes each substitute into the "Data" DataTable and then loads
 * that table into the matrix. Each static method gets its COM objects before its try block and
 * releases them in finally, so they are released even when a step throws. The nested classes have
 * no members beyond empty constructors.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;




namespace CylaLia.ProcessForce.UI.Forms.Custom.SubstituteReport

{
    [LoadForm("DORBEFEN_SubRep", "UI/Forms/Custom/SubstituteReport/SubstituteReportForm.xml", new string[] { "DORBEFEN_SubRep" }, RequiredLicenceType.ProcessForceModule, RequiredLicenceType.Standard)]
    internal class SubstituteReportForm : AbstractFormInitializer
    {
        public SubstituteReportForm(Application application) : base(application)
        {
        }

        // Sets no control values; the static methods below fill the form's content.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs in finally, so the form is made visible and redraw is resumed even if an
                // error was reported in the catch block.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // The five codes go, in this order, as arguments to the translated message
        // "DORBEFEN_SubsitutesReportForItemInfo", which becomes the label caption.
        internal static void SetInformation(Form form, string subCode, string subRevCode, string subWhsCode, string bomCode, string bomRevCode)
        {

            Items items = form.Items;
            Item infoLblItm = items.Item("InfoLbl");
            StaticText infoLbl = infoLblItm.Specific as StaticText;
            try
            {
                infoLbl.Caption = Translation.GetTranslatedMessage("DORBEFEN_SubsitutesReportForItemInfo", subCode, subRevCode, subWhsCode, bomCode, bomRevCode);
            }
            finally
            {
                // Releases the label, its item and the Items collection in the reverse of the
                // order they were taken from the form.
                Memory.ReleaseComObject(infoLbl);
                Memory.ReleaseComObject(infoLblItm);
                Memory.ReleaseComObject(items);
            }

        }
        // Each row's index is RowNo - 1, so RowNo is expected to count from 1 in list order; for
        // example, RowNo 3 writes to index 2, the third row appended.
        internal static void LoadData(Form form, List<SubstituteReportRow> substitites)
        {

            DataSource ds = form.DataSources;
            DataTables dataTables = ds.DataTables;
            DataTable data = dataTables.Item("Data");
            DataRows dataRows = data.Rows;
            Items items = form.Items;
            Item dataMtxItm = items.Item("DataMtx");
            Matrix dataMtx = dataMtxItm.Specific as Matrix;
            try
            {
                foreach (var substite in substitites)
                {
                    // Appends one empty row per substitute before its cells are written by index.
                    dataRows.Add(1);
                    data.SetValue("RowNo", substite.RowNo - 1, substite.RowNo);
                    data.SetValue("SubCode", substite.RowNo - 1, substite.SubstituteCode);
                    data.SetValue("SubName", substite.RowNo - 1, substite.SubstituteName);
                    data.SetValue("SubRevCode", substite.RowNo - 1, substite.SubstituteRevisionCode);
                    // A date whose year is 1899 is written as an empty string; any other date is
                    // written as yyyyMMdd, with a four-digit year and two-digit month and day.
                    data.SetValue("ValidFrom", substite.RowNo - 1, substite.ValidFrom.Year != 1899 ? substite.ValidFrom.ToString("yyyyMMdd") : "");
                    data.SetValue("ValidTo", substite.RowNo - 1, substite.ValidTo.Year != 1899 ? substite.ValidTo.ToString("yyyyMMdd") : "");
                    // The numeric columns use the invariant culture, so the result of the
                    // conversion does not depend on the user's regional settings.
                    data.SetValue("Ratio", substite.RowNo - 1, System.Convert.ToDouble(substite.Ratio, System.Globalization.CultureInfo.InvariantCulture));
                    data.SetValue("InStock", substite.RowNo - 1, System.Convert.ToDouble(substite.InStock, System.Globalization.CultureInfo.InvariantCulture));
                    data.SetValue("ReqQty", substite.RowNo - 1, System.Convert.ToDouble(substite.RequiredQuantity, System.Globalization.CultureInfo.InvariantCulture));
                    data.SetValue("Remarks", substite.RowNo - 1, substite.Remarks);

                }
                // Copies the table to the matrix once, after all rows are written, rather than
                // once per row.
                dataMtx.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Releases each COM object taken at the start of the method, from the matrix back
                // to the form's DataSources.
                Memory.ReleaseComObject(dataMtx);
                Memory.ReleaseComObject(dataMtxItm);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(data);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(ds);
            }
        }

        // Nested classes below this point group names that match parts of the form and contain
        // only empty constructors.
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

            internal class DbDataSources
            {
                public DbDataSources()
                {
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

        internal class ContextMenu
        {
            public ContextMenu()
            {
            }
        }
    }
}
