/*
 * Prepares an inspection reading form in the SAP Business One UI when it loads. InitializeForm
 * freezes the form and then runs its helpers in a fixed order. It fills the series combo with a
 * default series and number, selects the checkpoint tab, sets up the combo boxes and fills the
 * findings list. Last, a blank inspection reading document reads the form's values and is used to
 * set the control states. The findings list comes either from checklist rows for the document's
 * check code or, when there is no check code, from the whole findings table. The helpers release
 * the COM objects they fetch in finally blocks.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// The attribute ties this form type to its XML layout file, one related object name and two
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_InspRead", "UI/Forms/Custom/PlantMaintenance/InspectionReading/InspectionReadingForm.xml",
        new string[] { "DORBEFEN_InspectionRead" },
        RequiredLicenceType.InspectionRead,
        RequiredLicenceType.Base)]
    class InspectionReadingForm : AbstractFormInitializer
    {
        public InspectionReadingForm(Application application) : base(application)
        {

        }

        // Any exception is caught and shown to the user. The finally block makes the form visible
        // and unfreezes it on both success and failure, so the user never gets a frozen, hidden
        // form.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // An empty key gives a new document instance of type DORBEFEN_OINR. It is used to set
                // up user fields and is later bound to the form.
                IInspectionReading document = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OINR);

                UDFInitializator.InitializeUserFields(document, ref form);
                // This writes Series and DocNum into the header data source before the document
                // reads the form, so the document picks up the default series and number.
                SetSeriesComboBox(form);

                SelectFolder(form);
                SetComboBoxes(form);

                // This helper freezes and unfreezes the form on its own. It builds its own blank
                // document from the form, so it does not depend on the document created above.
                FillFindingsComboBox(form);
                // The document reads the form only after every combo and default value is in
                // place. UISetFormControls then works from those values.
                document.LoadFromForm(form);
                global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, document);
            }
            catch (Exception exception)
            {
                // The error is displayed here, but the finally block still shows the form even if
                // it was only partly set up.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Sets five combos to show descriptions instead of keys. Only the unit of measure combo
        // gets its values here; the findings combo is filled in FillFindingsComboBox. The two
        // maintenance order combos are loaded through MaintenanceOrderTools, with "M" and "WR"
        // passed as an extra argument.
        private void SetComboBoxes(Form form)
        {
            Items items = form.Items;

            try
            {
                // Each integer key is stored as its string form. For example, the pair 3 → "kg"
                // becomes the value "3" with the description "kg".
                Dictionary<int, string> uomList = MaintainableItemForm.GetUnitsOfMeasure();

                SAPbouiCOM.Item combo = items.Item("UoMCmb");
                // Specific is typed as a plain object, so these calls are late-bound through
                // dynamic rather than cast to ComboBox.
                dynamic specific = combo.Specific;
                dynamic validValues = specific.ValidValues;
                try
                {
                    foreach (KeyValuePair<int, string> uom in uomList)
                    {
                        validValues.Add(uom.Key.ToString(), uom.Value);
                    }
                    specific.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    // Objects are released in the reverse order of how they were fetched, while
                    // items is kept for the later lookups.
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(combo);
                }

                // The same variables are reused for each combo after the previous COM objects have
                // been released.
                combo = items.Item("StatusCmb");
                specific = combo.Specific;
                try
                {
                    specific.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(combo);
                }

                combo = items.Item("TypeCmb");
                specific = combo.Specific;
                try
                {
                    specific.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(combo);
                }

                combo = items.Item("CriticCmb");
                specific = combo.Specific;
                try
                {
                    specific.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(combo);
                }

                combo = items.Item("FindingCmb");
                specific = combo.Specific;
                try
                {
                    specific.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(combo);
                }

                // The priority lookup is called with an empty string argument.
                Dictionary<string, string> moPriorities = MaintenanceOrderTools.GetMOPriorities("");
                MaintenanceOrderTools.LoadValidValues(items, "MoPrtyCmb", moPriorities, "M");

                Dictionary<string, string> moStatuses = MaintenanceOrderTools.GetMOStatuses();
                MaintenanceOrderTools.LoadValidValues(items, "MoStsCmb", moStatuses, "WR");
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        // Loads the series that are valid in add mode for DORBEFEN_InspRead. It then writes the
        // default series id and its number into row 0 of the @DORBEFEN_OIRD data source.
        private void SetSeriesComboBox(SAPbouiCOM.Form form)
        {
            Items items = form.Items;

            SAPbouiCOM.Item item = items.Item("SeriesCmb");
            ComboBox cmbSeries = item.Specific as ComboBox;
            ValidValues validValues = cmbSeries.ValidValues;

            DataSource dataSource = form.DataSources;
            DBDataSources dataSources = dataSource.DBDataSources;
            DBDataSource formDataSource = dataSources.Item("@DORBEFEN_OIRD");

            try
            {
                validValues.LoadSeries("DORBEFEN_InspRead", BoSeriesMode.sf_Add);
                cmbSeries.ExpandType = BoExpandType.et_DescriptionOnly;

                // The helper fills number through the ref parameter and returns the series id.
                int number = 0;
                int id = DocumentsHelper.GetDefaultSeriesForDocument(Core.Connection.ConnectionHolder.GetCompany(), "DORBEFEN_InspRead", ref number);
                formDataSource.SetValue("Series", 0, id.ToString());
                formDataSource.SetValue("DocNum", 0, number.ToString());
            }
            finally
            {
                // Every COM object fetched above is released in the reverse order of how it was
                // fetched.
                Memory.ReleaseComObject(formDataSource);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(cmbSeries);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        // Empties the findings combo and refills it based on the form's current check code. Being
        // internal and static, it can be called without a form instance.
        internal static void FillFindingsComboBox(Form form)
        {
            form.Freeze(true);

            Items items = form.Items;

            SAPbouiCOM.Item item = items.Item("FindingCmb");
            ComboBox cmbFinding = item.Specific as ComboBox;
            ValidValues validValues = cmbFinding.ValidValues;

            try
            {
                // The count is read once, before any removal. Removing index 0 that many times
                // empties the list, because each removal shifts the rest down. With 3 values,
                // index 0 is removed three times. Reading Count inside the loop would skip entries
                // as it shrinks.
                int itemsCount = validValues.Count;
                if (itemsCount > 0)
                {
                    for (int i = 0; i < itemsCount; i++)
                    {
                        validValues.Remove(0, BoSearchKey.psk_Index);
                    }
                }

                // A fresh blank document is loaded from the form only to read its current
                // U_CheckCode.
                IInspectionReading document = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OINR);
                document.LoadFromForm(form);

                // A null, empty or whitespace check code falls back to every finding. Otherwise
                // only that checklist's selected findings are listed.
                Dictionary<string, string> findings = string.IsNullOrWhiteSpace(document.U_CheckCode) ?
                    GetAllFindings() :
                    GetFindings(document.U_CheckCode);

                foreach (KeyValuePair<string, string> finding in findings)
                {
                    // The stored value is the key, and the shown text joins key and description.
                    // For example, key "F01" with description "Leak" shows as "F01 - Leak".
                    validValues.Add(finding.Key, $"{finding.Key} - {finding.Value}");
                }
            }
            finally
            {
                // The form is unfrozen in finally, so a failing query or combo call does not leave
                // the form frozen.
                form.Freeze(false);
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(cmbFinding);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        // Reads U_FindCode and U_Description from @DORBEFEN_TCH1. The code and "Y" are passed for
        // the where fields Code and U_Select.
        private static Dictionary<string, string> GetFindings(string code)
        {
            Dictionary<string, string> findings = new Dictionary<string, string>();

            QueryManager qManager = new QueryManager();
            qManager.SimpleTableName = "@DORBEFEN_TCH1";
            qManager.SetSimpleResultFields("U_FindCode", "U_Description");
            qManager.SetSimpleWhereFields("Code", "U_Select");

            using (CTRecordset record = qManager.ExecuteSimpleParameters("", code, "Y"))
            {
                int recordCount = record.RecordCount;
                // With zero records the empty dictionary is returned at once, before any field is
                // read.
                if (recordCount == 0)
                {
                    return findings;
                }

                for (int i = 0; i < recordCount; i++)
                {
                    string key = record.Fields.Item("U_FindCode").Value;
                    string value = record.Fields.Item("U_Description").Value;

                    // When a finding code repeats, the first description is kept and later ones
                    // are skipped. MoveNext still runs, so the loop keeps advancing.
                    if (!findings.Keys.Contains(key))
                    {
                        findings.Add(key, value);
                    }

                    record.MoveNext();
                }
                return findings;
            }
        }

        // Reads Code and U_Description from @DORBEFEN_OIFN with no where fields. Results are
        // deduplicated the same way as in GetFindings.
        private static Dictionary<string, string> GetAllFindings()
        {
            Dictionary<string, string> findings = new Dictionary<string, string>();

            QueryManager qManager = new QueryManager();
            qManager.SimpleTableName = "@DORBEFEN_OIFN";
            qManager.SetSimpleResultFields("Code", "U_Description");

            using (CTRecordset record = qManager.ExecuteSimpleParameters(""))
            {
                int recordCount = record.RecordCount;
                if (recordCount == 0)
                {
                    return findings;
                }

                for (int i = 0; i < recordCount; i++)
                {
                    string key = record.Fields.Item("Code").Value;
                    string value = record.Fields.Item("U_Description").Value;

                    if (!findings.Keys.Contains(key))
                    {
                        findings.Add(key, value);
                    }

                    record.MoveNext();
                }
                return findings;
            }
        }

        // Selects the CheckPTab folder, so the form opens on that tab.
        private void SelectFolder(Form form)
        {
            Items items = form.Items;

            SAPbouiCOM.Item folderItem = items.Item("CheckPTab");
            Folder folder = folderItem.Specific as Folder;
            try
            {
                folder.Select();
            }
            finally
            {
                Memory.ReleaseComObject(folder);
                Memory.ReleaseComObject(folderItem);
                Memory.ReleaseComObject(items);
            }
        }

        // These nested classes, and the DataSources, ChooseFromLists and ContextMenu classes
        // below, contain only empty constructors and no members.
        internal class Controls
        {
            public Controls()
            {
            }

            internal class Header
            {
                public Header()
                {
                }
            }

            internal class CheckpointDetails
            {
                public CheckpointDetails()
                {
                }
            }

            internal class Remarks
            {
                public Remarks()
                {
                }
            }

            internal class Test
            {
                public Test()
                {
                }
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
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

            internal class Header
            {
                public Header()
                {
                }
            }

            internal class CheckpointDetails
            {
                public CheckpointDetails()
                {
                }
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
