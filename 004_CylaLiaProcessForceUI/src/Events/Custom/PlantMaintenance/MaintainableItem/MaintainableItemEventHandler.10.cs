/*
 * Handles UI item events for the form type "DORBEFEN_MainItem" and supplies helpers for that form.
 * The helpers set an edit box value, switch tabs, read equipment card and resource codes for an
 * item code, and open a data selector that lists physical meter codes. When a tab changes, the
 * form's Settings are pointed at the matrix on that tab, or switched off for tabs without one. COM
 * objects taken from the form are released in finally blocks, so they are freed even when a call
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Common;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Claims only events whose FormTypeEx equals "DORBEFEN_MainItem" exactly. This is an
        /// ordinal, case-sensitive match on the same string given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MainItem";
        }

        /// <summary>
        /// Looks up the item by id and casts its Specific to EditText before writing the value.
        /// </summary>
        private void SetTextBoxValue(Form form, string itemId, string value)
        {
            var items = form.Items;
            var item = items.Item(itemId);

            var box = item.Specific as EditText;
            try
            {
                box.Value = value;
            }
            finally
            {
                // Releases the box, then the item, then the Items collection, in reverse order of
                // acquisition. This runs whether or not the assignment succeeds.
                Memory.ReleaseComObject(box);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }

        }

        /// <summary>
        /// Maps a tab item id to form Settings. Tabs with a grid enable Settings and set MatrixUID
        /// to that tab's matrix, for example "ActTab" gives "DORBEFEN_MIT3". Tabs without a grid
        /// disable Settings. An unknown id changes nothing.
        /// </summary>
        private void ChangeFolder(Form form, string itemId)
        {
            var settings = form.Settings;
            try
            {
                switch (itemId)
                {
                    case "MiDetTab":
                        {
                            form.Freeze(true);
                            settings.Enabled = false;
                            break;
                        }
                    case "EffMetTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT1";
                        break;
                    case "FinTab":
                        form.Freeze(true);
                        settings.Enabled = false;
                        break;
                    case "RmkTab":
                        form.Freeze(true);
                        settings.Enabled = false;
                        break;
                    case "ActTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT3";
                        break;
                    case "AttTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT2";
                        break;
                    case "PointsTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT4";
                        break;
                    case "AspectsTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT5";
                        break;
                    case "AspPonsTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT6";
                        break;
                    case "CondsTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MIT7";
                        break;
                    // This tab switches Settings off and then selects the "PointsTab" folder, so
                    // the user ends up on the points tab.
                    case "InsPntTab":
                        form.Freeze(true);
                        settings.Enabled = false;
                        var items = form.Items;
                        var item = items.Item("PointsTab");
                        var folder = item.Specific as Folder;
                        try
                        {
                            folder.Select();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(folder);
                            Memory.ReleaseComObject(item);
                            Memory.ReleaseComObject(items);
                        }
                        break;
                }
            }
            finally
            {
                // Unfreezes the form for every id, including unknown ones where Freeze(true) was
                // never called. The form then redraws once after all the Settings changes.
                form.Freeze(false);
                Memory.ReleaseComObject(settings);
            }

        }

        /// <summary>
        /// Runs the equipment card query for one item code and returns the non-blank "insID" values
        /// in result order. Doubling single quotes keeps the code inside the SQL string literal, so
        /// O'Brien becomes O''Brien. A null code reaches string.Format as null, which formats as an
        /// empty string.
        /// </summary>
        private List<string> GetEquipmentCards(string itemCode)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.CommandText = string.Format(MaintainableItemQueries.GetEquipmentCards, itemCode?.Replace("'", "''"));
            List<string> result = new List<string>();
            using (var rs = qm.Execute())
            {
                var total = rs.RecordCount;
                // No rows yields an empty list rather than null, so callers can enumerate the
                // result without a check.
                if (total == 0)
                    return result;
                for (int i = 0; i < total; i++)
                {
                    string value = rs.Fields.Item("insID").Value.ToString();
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        result.Add(value);
                    }

                    // Advances the cursor. Without this step, the first row would be read total
                    // times.
                    rs.MoveNext();
                }
                return result;
            }
        }

        /// <summary>
        /// Same pattern as GetEquipmentCards, but it runs the assigned-resources query and collects
        /// non-blank "U_ResourceCode" values.
        /// </summary>
        private List<string> GetAssignedResources(string itemCode)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.CommandText = string.Format(MaintainableItemQueries.GetAssignedResources, itemCode?.Replace("'", "''"));
            List<string> result = new List<string>();
            using (var rs = qm.Execute())
            {
                var total = rs.RecordCount;
                if (total == 0)
                    return result;
                for (int i = 0; i < total; i++)
                {
                    string value = rs.Fields.Item("U_ResourceCode").Value.ToString();
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        result.Add(value);
                    }

                    rs.MoveNext();
                }
                return result;
            }
        }

        #region Aspects&Points methods

        /// <summary>
        /// These static fields are shared by every instance and every open form. They start as
        /// empty and -1, and ShowPhysicalMetrsMiCodes overwrites them each time it opens the
        /// selector.
        /// </summary>
        public static string DataSelectorType = "";
        public static int DataSelectorRowNo = -1;
        /// <summary>
        /// Records the selector kind and row first, then builds a maintainable item document from
        /// the form's current data. It moves the document's EffectiveMeters to rowNumber and uses
        /// that line's U_EMType to filter the query. The static DataSelectorForm properties must
        /// all be set before LoadForm, because the selector form is configured only through them.
        /// </summary>
        public static void ShowPhysicalMetrsMiCodes(Form form, int rowNumber)
        {
            DataSelectorType = "PhysicalMeterConnection";
            DataSelectorRowNo = rowNumber;
            // The direct cast throws InvalidCastException if the factory returns an object that
            // does not implement IMaintainableItem.
            var docEx = (IMaintainableItem)API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.eMaintainableItem);
            (docEx as UIUDOBean).LoadFromForm(form);
            docEx.EffectiveMeters.SetCurrentLine(rowNumber);

            DataSelectorForm.FormUid = form.UniqueID;
            // DataTable receives SQL text built from the physical MI codes query, with quotes in
            // U_EMType doubled as in the lookup methods.
            DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetPhysicalMICodes, docEx.EffectiveMeters.U_EMType?.Replace("'", "''"));
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelectorTitle");
            // Eleven captions, one per grid column in order; the type and status captions each
            // appear twice.
            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CodeColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_NameColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ResourceCodeColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ItemCodeColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_EquipmentCardColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_FixedAssetNoColumn"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_EntryType")};
            // Eleven visibility flags matching the captions by index. Index 2 (the first type
            // column) and index 4 (the first status column) are hidden, so only one of each
            // duplicate heading shows.
            DataSelectorForm.GridVisibles = new bool[] { true, true, false, true, false, true, true, true, true, true, true };
            Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
        }

        #endregion
    }
}
