/*
 * Prepares the meter reading form when it opens. InitializeForm freezes the form and sets up user
 * fields from a newly created meter reading document. It then fills the series combo and proposes
 * a series and document number, opens the "InheritTab" folder, and configures the other combo
 * boxes and one matrix column. The COM objects each step fetches are released in finally blocks
 * once used. Setup errors go to the shared exception handler, and the form is still shown and
 * unfrozen.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.BillOfQuantity;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Extensions.Application.Forms.Abstracts;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Data;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// Opens the form only under the maintenance or standard licence types, and binds it to the XML
    /// layout and the DORBEFEN_MeterRead object listed here.
    /// </summary>
    [LoadForm("DORBEFEN_MeterRead", "UI/Forms/Custom/PlantMaintenance/MeterReading/MeterReadingForm.xml", new string[] { "DORBEFEN_MeterRead" }, RequiredLicenceType.Maintenace, RequiredLicenceType.Standard)]
    internal class MeterReadingForm : AbstractFormInitializer
    {
        // Only passes the application on to the base initializer; all setup happens in
        // InitializeForm.
        public MeterReadingForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing before the changes keeps the form from redrawing after each one; the
                // finally block always unfreezes it, even when a step throws.
                form.Freeze(true);
                // The form is passed by reference so the user-field setup can work on the same
                // form object the later steps use.
                UDFInitializator.InitializeUserFields(CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument<IMeterReading>(""), ref form);
                SetSeriesComboBox(form);
                SelectFolder(form, "InheritTab");
                SetComboBoxes(form);
            }
            catch (Exception e)
            {
                // A throw stops setup at the failing step, so the steps after it are skipped; the
                // form is still made visible below with whatever was set up so far.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, exception: e);
            }
            finally
            {
                // Showing the form in finally means it opens even after a setup failure.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Each combo is switched to show descriptions only. TypeCmb starts on "MR" and MoStsCmb
        // starts on "WR". Both unit lists are filled from one units dictionary. Priority and
        // status lists are loaded through MaintenanceOrderTools.
        private void SetComboBoxes(Form form)
        {
            // Items is released only in the outer finally, after every inner block has released
            // the item and control it fetched.
            var Items = form.Items;
            try
            {
                var FormItem = Items.Item("EntTypeCmb");
                var comboBox = FormItem.Specific as ComboBox;
                try
                {
                    // Description-only display shows each entry's description rather than its
                    // stored value.
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    // The control is released before the item it was read from, the reverse of the
                    // order they were fetched.
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(FormItem);
                }

                FormItem = Items.Item("MeterCmb");
                comboBox = FormItem.Specific as ComboBox;
                try
                {
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(FormItem);
                }

                // The dictionary is read once and reused for MtrUntCmb and the matrix MeterUnit
                // column, so both list the same units. Each key becomes the stored value as a
                // string, so a key of 3 is stored as "3", and the dictionary value becomes the
                // description.
                var dict = MaintainableItemForm.GetUnitsOfMeasure();
                FormItem = Items.Item("MtrUntCmb");
                comboBox = FormItem.Specific;
                var validValues = comboBox.ValidValues;
                try
                {
                    foreach (var u in dict)
                    {
                        validValues.Add(u.Key.ToString(), u.Value);
                    }
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(FormItem);
                }


                FormItem = Items.Item("TypeCmb");
                comboBox = FormItem.Specific;

                try
                {
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                    // Selects by stored value rather than by description or index, giving new
                    // readings the "MR" type by default.
                    comboBox.Select("MR", BoSearchKey.psk_ByValue);
                }
                finally
                {
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(FormItem);
                }

                FormItem = Items.Item("MoStsCmb");
                comboBox = FormItem.Specific;

                try
                {
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                    // Starts the maintenance order status combo on the entry whose value is "WR".
                    comboBox.Select("WR", BoSearchKey.psk_ByValue);
                }
                finally
                {
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(FormItem);
                }


                FormItem = Items.Item("FindingCmb");
                comboBox = FormItem.Specific;
                try
                {
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(FormItem);
                }
                #region Matrix

                // The matrix column needs its own valid values; filling MtrUntCmb does not carry
                // over to the column.
                FormItem = Items.Item("DORBEFEN_MRD1");
                var Matrix = FormItem.Specific as SAPbouiCOM.Matrix;
                var Columns = Matrix.Columns;
                var column = Columns.Item("MeterUnit");
                validValues = column.ValidValues;
                try
                {
                    foreach (var u in dict)
                    {
                        validValues.Add(u.Key.ToString(), u.Value);
                    }
                    column.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    // Everything reached through the matrix is released, from the valid values up
                    // to the matrix item.
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(column);
                    Memory.ReleaseComObject(Columns);
                    Memory.ReleaseComObject(Matrix);
                    Memory.ReleaseComObject(FormItem);
                }
                #endregion

                // Priorities and statuses come from MaintenanceOrderTools and are loaded into
                // their combos there, with "M" and "WR" passed along; "WR" matches the status
                // chosen in MoStsCmb above.
                var validStatuses = MaintenanceOrderTools.GetMOPriorities();

                MaintenanceOrderTools.LoadValidValues(Items, "MoPrtyCmb", validStatuses, "M");

                var validStatuses2 = MaintenanceOrderTools.GetMOStatuses();

                MaintenanceOrderTools.LoadValidValues(Items, "StatusCmb", validStatuses2, "WR");
            }
            finally
            {
                Memory.ReleaseComObject(Items);
            }
        }

        // Loads the document series valid for this form type in add mode. It asks DocumentsHelper
        // for the default series and its next number, then writes both into the header data source
        // so the new document starts with them.
        private void SetSeriesComboBox(Form form)
        {
            var Items = form.Items;
            var FormItem = Items.Item("SeriesCmb");
            var comboBox = FormItem.Specific as ComboBox;
            var validValues = comboBox.ValidValues;
            var DataSources = form.DataSources;
            var DBDataSources = DataSources.DBDataSources;
            var DBDataSource = DBDataSources.Item("@DORBEFEN_OMRD");
            try
            {
                validValues.LoadSeries(FormType, BoSeriesMode.sf_Add);
                comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                // The helper fills doc through the ref argument; if it leaves it unchanged, DocNum
                // is written as "0".
                int doc = 0;
                var series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FormType, ref doc);
                // Row 0 is the header record of @DORBEFEN_OMRD; Series and DocNum are stored as
                // strings.
                DBDataSource.SetValue("Series", 0, series.ToString());
                DBDataSource.SetValue("DocNum", 0, doc.ToString());
            }
            finally
            {
                Memory.ReleaseComObject(DBDataSource);
                Memory.ReleaseComObject(DBDataSources);
                Memory.ReleaseComObject(DataSources);
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(FormItem);
                Memory.ReleaseComObject(Items);
            }
        }

        // Static and internal, so other forms can open a folder by its item id; the folder item
        // must exist on the form.
        [Log]
        internal static void SelectFolder(Form form, string folderId)
        {
            var Items = form.Items;
            var FormItem = Items.Item(folderId);
            var folder = FormItem.Specific as Folder;
            try
            {
                // Select is called only when the folder is not already selected.
                if (!folder.Selected)
                    folder.Select();
            }
            finally
            {
                Memory.ReleaseComObject(folder);
                Memory.ReleaseComObject(FormItem);
                Memory.ReleaseComObject(Items);
            }
        }


        #region Forms Controls

        // These nested classes, like DataSources, ChooseFromLists and ContextMenu below, have no
        // members; the methods above address items by literal ids instead.
        internal class Controls
        {
            internal class Header
            {
            }

            internal class Inheritences
            {
                internal class Columns
                {
                }
            }

            internal class CheckpointDetails
            {
            }
        }

        #endregion Forms Controls

        #region Forms Data Sources

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header { };
                internal class Inheritences
                {
                };
            };
        };

        #endregion Forms Data Sources

        #region Forms Choose Form Lists

        internal class ChooseFromLists
        {
            internal class Header
            {
            }

            internal class CheckpointDetails
            {
            }
        }

        #endregion Forms Choose Form Lists

        #region ContextMenu

        internal class ContextMenu
        {
        }

        #endregion ContextMenu
    }
}
