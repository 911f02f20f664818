/*
 * Prepares a SAP Business One form built from an XML layout. InitializeForm freezes the form and
 * creates a Trade document object, which it uses only to hand to the user-field initializer. It
 * then opens the RateTab folder and fills three columns of the DORBEFEN_TRD1 matrix. Currency and
 * department choices are read through QueryManager record sets into dictionaries: each key becomes
 * the stored value and each value becomes the shown text. COM objects obtained from the form are
 * released in finally blocks, innermost first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Trade
{
    /// <summary>
    /// The attribute ties this initializer to the form type string, its XML layout file and the
    /// listed licence types.
    /// </summary>
    [LoadForm("DORBEFEN_Trade", "UI/Forms/Custom/PlantMaintenance/Trade/TradeForm.xml", new string[] { "DORBEFEN_Trade" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.Standard)]
    internal class TradeForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        // Excluded from the PostSharp logging aspect; the base constructor receives the UI
        // application.
        [Log(AttributeExclude = true)]
        public TradeForm(SAPbouiCOM.Application application) : base(application)
        {
            
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops redraws while items change. The finally block unfreezes and shows
                // the form even when a step fails, so a failed setup still leaves a visible form.
                form.Freeze(true);
                // The Trade object serves only as the source of user-defined fields for
                // UDFInitializator, which receives the form by ref.
                ITrade trade = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                UDFInitializator.InitializeUserFields(trade, ref form);
                // The folder is selected before the matrix setup, so the rates tab is the one
                // showing when the form appears.
                SelectFolder(form);
                SetComboBoxes(form);
            }
            catch (System.Exception ex)
            {
                // Any exception from the steps above is reported and displayed here rather than
                // passed to the caller. Later steps are skipped, so a failure in SelectFolder
                // leaves the matrix columns unset.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            // The Items collection is kept for all three column setups and released once in the
            // outer finally.
            var items = form.Items;
            try
            {
                // The matrix item and its Columns are looked up again for each column, and each
                // set is released in its own finally before the next lookup.
                var item = items.Item("DORBEFEN_TRD1");
                var grid = item.Specific as SAPbouiCOM.Matrix;
                var columns = grid.Columns;
                var col = columns.Item("HourType");
                try
                {
                    // Shows only the description of the chosen valid value in the cell. HourType
                    // receives no valid values here.
                    col.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    // Released from the innermost object outward: column, columns, matrix, item.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(col);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }
                item = items.Item("DORBEFEN_TRD1");
                grid = item.Specific as SAPbouiCOM.Matrix;
                columns = grid.Columns;
                col = columns.Item("Currency");
                var vv = col.ValidValues;
                try
                {
                    // Each currency code becomes the stored value and its name the description.
                    // Order follows the record set, because currencies are not sorted.
                    foreach (var pair in this.GetCurrencies())
                    {
                        vv.Add(pair.Key, pair.Value);
                    }
                    col.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(vv);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(col);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }
                
                item = items.Item("DORBEFEN_TRD1");
                grid = item.Specific as SAPbouiCOM.Matrix;
                columns = grid.Columns;
                col = columns.Item("Department");
                vv = col.ValidValues;
                try
                {
                    foreach (var pair in this.GetDepartments())
                    {
                        // ValidValues.Add takes strings, so the integer department code is turned
                        // into text; for example, 3 becomes "3".
                        vv.Add(pair.Key.ToString(), pair.Value);
                    }
                    col.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(vv);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(col);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }

        }
        private void SelectFolder(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("RateTab");
            var folder = item.Specific as SAPbouiCOM.Folder;
            try
            {
                folder.Select();
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(folder);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        private Dictionary<string, string> GetCurrencies()
        {
            // Capacity 1 is only a starting size, and the dictionary grows as rows are added. Add
            // throws if the same CurrCode appears twice.
            Dictionary<string, string> currencies = new Dictionary<string, string>(1);
            QueryManager manager = new QueryManager();
            manager.SimpleTableName = "OCRN";
            manager.SetSimpleResultFields("CurrCode", "CurrName");
            using (var rs = manager.ExecuteSimpleParameters(""))
            {
                int count = rs.RecordCount;
                // An empty result returns the empty dictionary, which leaves the Currency column
                // with no added values.
                if (count == 0)
                    return currencies;
                // Rows are read by counting up to RecordCount and calling MoveNext after each one.
                // The field values go straight into Add.
                for (int i = 0; i < count; i++)
                {
                    currencies.Add(rs.Fields.Item("CurrCode").Value, rs.Fields.Item("CurrName").Value);
                    rs.MoveNext();
                }
                return currencies;
            }

        }
        private Dictionary<int, string> GetDepartments()
        {
            QueryManager manager = new QueryManager();
            manager.SimpleTableName = "OUDP";
            // Remarks is fetched only to build the display text.
            manager.SetSimpleResultFields("Code", "Name", "Remarks");
            Dictionary<int, string> departments = new Dictionary<int, string>(1);
            using (var rs = manager.ExecuteSimpleParameters(""))
            {
                int count = rs.RecordCount;
                if (count == 0)
                    return departments;
                for (int i = 0; i < count; i++)
                {
                    // The Code value must be usable as an int key, because departments is keyed by
                    // int. A repeated code makes Add throw.
                    var code = rs.Fields.Item("Code").Value;

                    var name = rs.Fields.Item("Name").Value.ToString();
                    var desc = rs.Fields.Item("Remarks").Value.ToString();
                    // The display text joins name and remarks. For example, Name "Sales" and
                    // Remarks "North" give "Sales (North)", and an empty Remarks still yields
                    // "Sales ()".
                    departments.Add(code, string.Format("{0} ({1})", name, desc));
                    rs.MoveNext();
                }

                // Sorting by display text and rebuilding the dictionary makes the foreach in
                // SetComboBoxes add departments in order of that text rather than in query order.
                departments = departments.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

                return departments;
            }

        }
        // These nested classes, like DataSources, ChooseFromLists and ContextMenu below, declare
        // only parameterless constructors excluded from logging and hold no other members.
        internal class Controls
        {
            [Log(AttributeExclude = true)]
            public Controls() { }

            internal class Header
            {
                [Log(AttributeExclude = true)]
                public Header() { }
            }

            internal class Rates
            {
                [Log(AttributeExclude = true)]
                public Rates() { }

                internal class Columns
                {
                    [Log(AttributeExclude = true)]
                    public Columns() { }
                }
            }

            internal class Qualifications
            {
                [Log(AttributeExclude = true)]
                public Qualifications() { }

                internal class Columns
                {
                    [Log(AttributeExclude = true)]
                    public Columns() { }
                }
            }
        }

        // Groups holders for header, rates and qualifications data sources, each with only a
        // constructor.
        internal class DataSources
        {
            [Log(AttributeExclude = true)]
            public DataSources() { }

            internal class UserDataSources
            {
                [Log(AttributeExclude = true)]
                public UserDataSources() { }

                internal class Header
                {
                    [Log(AttributeExclude = true)]
                    public Header() { }
                }

                internal class Rates
                {
                    [Log(AttributeExclude = true)]
                    public Rates() { }
                }

                internal class Qualifications
                {
                    [Log(AttributeExclude = true)]
                    public Qualifications() { }
                }
            }
        }

        // Follows the same pattern for the header and qualifications choose-from-list holders.
        internal class ChooseFromLists
        {
            [Log(AttributeExclude = true)]
            public ChooseFromLists() { }

            internal class Header
            {
                [Log(AttributeExclude = true)]
                public Header() { }
            }

            internal class Qualifications
            {
                [Log(AttributeExclude = true)]
                public Qualifications() { }
            }
        }

        // Holds nothing but its constructor.
        internal class ContextMenu
        {
            [Log(AttributeExclude = true)]
            public ContextMenu() { }
        }
    }
}
