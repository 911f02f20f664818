/*
 * Sets up an SAP Business One inspection results form when it opens and can preload it for a
 * maintainable item chosen elsewhere. InitializeForm freezes the form and then runs three steps in
 * order. SetComboBoxes makes the header combo boxes and matrix columns show descriptions and fills
 * the matrix columns' code lists. SetDates puts the current month into the date range.
 * SetExternalData reads three static fields that another caller sets before opening the form,
 * clears them, and when a code was given writes them into user data sources and loads results.
 * Every COM object the steps fetch is released in a finally block.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionResults;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.InspectionResults
{
    /// <summary>
    /// The attribute takes the form identifier, the path of its XML layout, an array with one
    /// further form name and two licence types, all as literal arguments.
    /// </summary>
    [LoadForm("DORBEFEN_InspResults", "UI/Forms/Custom/PlantMaintenance/InspectionResults/InspectionResultsForm.xml", new string[] { "DORBEFEN_InspectionResults" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.Standard)]
    class InspectionResultsForm : AbstractFormInitializer
    {
        public InspectionResultsForm(Application application)
            : base(application)
        { }

        // The steps run in a fixed order, so the preload in SetExternalData only starts once the
        // combo boxes, matrix columns and default dates are set.
        public override void InitializeForm(Form form)
        {
            ///Muszą być wyczyszczone zmienne, które mogłyby przerwać normalne działania formualrza
            ///ExternalMiCode zawiera Maintainable Item Code otwierającego formualrza
            ///ExternalMiName zawiera Maintainable Item Name otwierającego formualrza
            ///ExternalShowEntries żeby od razu pokazać / przeładować kontrole formualrza

            try
            {
                // Freezing stops the form redrawing while items are changed; the finally block
                // unfreezes it.
                form.Freeze(true);

                SetComboBoxes(form);

                SetDates(form);

                SetExternalData(form);
            }
            catch (Exception ex)
            {
                // If one step throws, the steps after it are skipped and the error is registered
                // and shown, but the form still opens.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This runs in finally, so the form becomes visible and unfrozen even after a
                // failure.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            internal class Header
            {
            }

            internal class InspectionResultsMatrix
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
                internal class Header
                {
                }
            }

            internal class DataTables
            {
                internal class InspectionResults
                {
                    internal class Columns
                    {
                    }
                }
            }
        }

        internal class ChooseFromLists
        {
            internal class Header
            {
            }

            internal class InspectionResultsMatrix
            {
            }
        }

        /// <summary>
        /// Ustawienia ograniczające wybór ComboBox
        /// Ustawienia przydatne by wyświetlały tylko description
        /// </summary>
        private void SetComboBoxes(Form form)
        {
            // The Items collection stays in use for every block below and is released only in the
            // outer finally.
            Items items = form.Items;
            try
            {
                // Each header combo box follows the same pattern: fetch the item, take its
                // Specific, set the expand type, then release both in a finally block.
                Item item = items.Item("CkpTypeCmb");
                ComboBox checkpointTypeCombobox = item.Specific as ComboBox;
                try
                {
                    // With et_DescriptionOnly the user sees only the description of each valid
                    // value, while the form still stores the short code.
                    checkpointTypeCombobox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(checkpointTypeCombobox);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }

                item = items.Item("ConfRatCmb");
                checkpointTypeCombobox = item.Specific;
                try
                {
                    checkpointTypeCombobox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(checkpointTypeCombobox);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }

                item = items.Item("StatusCmb");
                checkpointTypeCombobox = item.Specific;
                try
                {
                    checkpointTypeCombobox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(checkpointTypeCombobox);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }
                item = items.Item("InspResMtx");
                Matrix inspectionResultsMatrix = item.Specific as Matrix;
                Columns columns = inspectionResultsMatrix.Columns;
                Column column = columns.Item("ConfRating");
                ValidValues validValues = column.ValidValues;
                try
                {
                    validValues.Add("V", "Valid");
                    validValues.Add("I", "Invalid");
                    validValues.Add("D", "Discontinuity");
                    column.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(inspectionResultsMatrix);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }

                // The matrix is fetched again because the previous block released its references
                // in finally.
                item = items.Item("InspResMtx");
                inspectionResultsMatrix = item.Specific as Matrix;
                columns = inspectionResultsMatrix.Columns;
                // CheckType stores two-letter codes, for example "MR", and displays the matching
                // label, "Meter Reading".
                column = columns.Item("CheckType");
                validValues = column.ValidValues;
                try
                {
                    validValues.Add("CI", "Checklist Item");
                    validValues.Add("QS", "Question");
                    validValues.Add("QN", "Quantitative");
                    validValues.Add("QL", "Qualitative");
                    validValues.Add("IN", "Inspection");
                    validValues.Add("MR", "Meter Reading");
                    column.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(inspectionResultsMatrix);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }


                #region Config For Units of Measure
                ///Units of measure - UoMCombo comes from MaintainableItemForm and should be left unchanged to have the same number.
                /// Therefore in order to have destribution of types of data validation proper number and this - the same is used.
                Dictionary<int, string> Units = MaintainableItemForm.GetUnitsOfMeasure();
                item = items.Item("InspResMtx");
                inspectionResultsMatrix = item.Specific as Matrix;
                columns = inspectionResultsMatrix.Columns;
                column = columns.Item("UoM");
                validValues = column.ValidValues;
                try
                {
                    foreach (KeyValuePair<int, string> unit in Units)
                    {
                        try
                        {
                            // The integer key becomes the stored string, so key 3 is stored as
                            // "3". If Add rejects a unit, only that unit is skipped and the loop
                            // carries on with the rest.
                            validValues.Add(unit.Key.ToString(), unit.Value);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                    // The expand type is set after the loop, so it applies even if some units were
                    // skipped.
                    column.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(inspectionResultsMatrix);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                }
                #endregion Config For Units of Measure
            }
            finally
            {
                // Releasing the Items collection here happens whether or not any block above
                // threw.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        ///<summary>
        /// Inicjalizacja dat w UserDataSource DateFr i DateTo
        ///</summary>
        private void SetDates(Form form)
        {
            // Fills DateFr and DateTo with the first and last day of the current month.
            DataSource dataSources = form.DataSources;
            UserDataSources UserDataSource = dataSources.UserDataSources;
            UserDataSource fromDate = UserDataSource.Item("DateFr");
            UserDataSource toDate = UserDataSource.Item("DateTo");
            try
            {
                DateTime now = DateTime.Now;
                // Building the date from year and month with day 1 gives the month start. In a
                // leap-year February, adding one month gives the 1st of March, and subtracting a
                // day gives the 29th.
                DateTime startDate = new DateTime(now.Year,
                                                  now.Month,
                                                  1);
                DateTime endDate = startDate.AddMonths(1).AddDays(-1);
                // Each date is written as an eight-digit year-month-day string.
                fromDate.ValueEx = startDate.ToString("yyyyMMdd");
                toDate.ValueEx = endDate.ToString("yyyyMMdd");
            }
            catch (Exception)
            {
                //Nothing to do, not vital
                return;
            }
            finally
            {
                // The finally block runs after the early return in catch too, so the data source
                // objects are released on every path.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(
                    toDate,
                    fromDate,
                    UserDataSource,
                    dataSources);
            }
        }

        // These static fields are shared by every instance and pass data from the opener into the
        // form's next initialization; ExternalMiCode holds the item code and ExternalMiName its
        // name.
        internal static string ExternalMiCode = "";
        internal static string ExternalMiName = "";
        // When true, ShowEnt is set to "Y" so the preloaded item's entries are meant to show at
        // once.
        internal static bool ExternalShowEntries = false;

        private void SetExternalData(Form form)
        {
            // The values are copied and then cleared before any check or load. Each value is
            // therefore used by one opening only, including when the code is empty or the load
            // fails, and a later plain opening starts blank.
            string localMiCode = ExternalMiCode;
            string localMiName = ExternalMiName;
            bool localShowEntries = ExternalShowEntries;
            ExternalMiCode = ExternalMiName = "";
            ExternalShowEntries = false;

            // An empty or whitespace code skips the preload, and the copied name and flag are
            // thrown away.
            if (string.IsNullOrWhiteSpace(localMiCode)) return;

            DataSource dataSources = form.DataSources;
            UserDataSources UserDataSource = dataSources.UserDataSources;
            UserDataSource miCode = UserDataSource.Item("MiCode");
            UserDataSource miName = UserDataSource.Item("MiName");
            UserDataSource showEntries = UserDataSource.Item("ShowEnt");

            try
            {
                miCode.ValueEx = localMiCode;
                miName.ValueEx = localMiName;
                // The boolean is stored as "Y" or "N".
                showEntries.ValueEx = localShowEntries ? "Y" : "N";

                // Results are loaded only after all three data sources hold the passed values.
                InspectionResultsTools.LoadInspectionResults(form);
            }
            catch (Exception ex)
            {
                // A failed preload leaves the form open with whatever values were already set; the
                // error is registered and shown to the user.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                // The catch returns early, but the finally block below still releases the data
                // source objects.
                return;
            }
            finally
            {
                // The objects are released in reverse order of how they were fetched, first the
                // single data sources and last the DataSource object.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(
                    showEntries,
                    miName,
                    miCode,
                    UserDataSource,
                    dataSources);
            }
        }   
    }
}
