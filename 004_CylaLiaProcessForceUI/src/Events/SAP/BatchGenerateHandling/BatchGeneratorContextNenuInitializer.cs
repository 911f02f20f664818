/*
 * Adds batch and serial generation entries to the right-click menu of the listed document forms,
 * then removes them after the click. Each handled form type maps to a tuple whose second and third
 * values name the line matrix and its item-code column. Before the menu opens, the rows of a form
 * in add mode are scanned for batch- or serial-managed items. After the click, both entries are
 * removed if present, so each right-click starts from a menu without them.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Translations;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [Core.UI.Attributes.EnableEvent]
    public class BatchGeneratorContextNenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// The map is created once for the type and shared by every instance; the instance
        /// constructor fills it.
        /// </summary>
        static BatchGeneratorContextNenuInitializer()
        {
            FormInformation = new Dictionary<string, Tuple<string, string, string, string, int, string>>();
        }

        public BatchGeneratorContextNenuInitializer()
        {
            // The key is the form type; Item2 is the matrix item and Item3 the item-code column,
            // both read in OnRightClickBefore.
            FormInformation.Add("143", new Tuple<string, string, string, string, int, string>("PDN1", "38", "1", "10002117", 13, ""));
            FormInformation.Add("141", new Tuple<string, string, string, string, int, string>("PCH1", "38", "1", "10002117", 13, ""));
            FormInformation.Add("721", new Tuple<string, string, string, string, int, string>("IGN1", "13", "1", "10001028", 11, ""));
            FormInformation.Add("1474000005", new Tuple<string, string, string, string, int, string>("IQI1", "1470000014", "1470000001", "1470000011", 1, "6034"));
            FormInformation.Add("1474000006", new Tuple<string, string, string, string, int, string>("IQR1", "1470000022", "1470000001", "1470000011", 22, ""));
            FormInformation.Add("1474000001", new Tuple<string, string, string, string, int, string>("INC1", "1470000021", "1470000001", "1470000013", 8, ""));
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Forms 1474000006 and 1474000001 have entries in the map but get no menu entries
            // here.
            if (formTypeEx != "1474000006" && formTypeEx != "1474000001" && FormInformation.Keys.Contains(formTypeEx))
            {
                var form = eventInfo.CurrentForm;
                // The menu entries are offered only while a new document is being added.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    return;

                bool shouldAddBatchMenu = false;
                bool shouldAddSerialsMenu = false;
                var matrix = (Matrix)form.Items.Item(FormInformation[form.TypeEx].Item2).Specific;
                // Matrix rows are 1-based, so the loop runs from 1 through RowCount; with zero
                // rows nothing is added.
                for (int row = 1, rowCount = matrix.RowCount; row <= rowCount; row++)
                {
                    var itemCode = ((EditText)matrix.GetCellSpecific(FormInformation[form.TypeEx].Item3, row)).Value.Trim();
                    // The flag keeps the batch entry to at most one per right-click, however many
                    // batch rows there are. If the licence check fails, the flag stays false and
                    // the check repeats for later batch rows.
                    if (!string.IsNullOrEmpty(itemCode) && ItemUtils.GetItemManageType(string.Empty, itemCode) == "B" && !shouldAddBatchMenu)
                    {
                        var versionString = PermissionsManager.ReturnUserLicence();
                        // Batch generation needs one of these licence strings or trial mode, while
                        // the serials entry below has no such check.
                        if (versionString == "CT_LimitedCrm" ||
                            versionString == "CT_LimitedFinancial" ||
                            versionString == "CT_LimitedLogistics" ||
                            versionString == "CT_Professional" ||
                            PermissionsManager.TrialMode)
                        {

                            form.Menu.Add(StartGenratingMenuItem, Translation.GetTranslatedMessage("DORBEFEN_GeneratebatchesMenuUid"), BoMenuType.mt_STRING, 1);
                            shouldAddBatchMenu = true;
                        }
                    }
                    // The same row is tested again for "S", so one pass can add both entries, each
                    // at most once.
                    if (!string.IsNullOrEmpty(itemCode) && ItemUtils.GetItemManageType(string.Empty, itemCode) == "S" && !shouldAddSerialsMenu)
                    {
                        form.Menu.Add(StartGeneratingSerialsMenuItem, Translation.GetTranslatedMessage("DORBEFEN_GenerateSerialsMenuUid"), BoMenuType.mt_STRING, 1);
                        shouldAddSerialsMenu = true;
                    }
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != "1474000006" && formTypeEx != "1474000001" && FormInformation.Keys.Contains(formTypeEx))
            {
                var form = eventInfo.CurrentForm;
                // The Exists checks mean RemoveEx runs only for entries that were actually added,
                // for example not on forms outside add mode.
                if (form.Menu.Exists(StartGenratingMenuItem))
                    form.Menu.RemoveEx(StartGenratingMenuItem);
                if (form.Menu.Exists(StartGeneratingSerialsMenuItem))
                    form.Menu.RemoveEx(StartGeneratingSerialsMenuItem);
            }
        }
    }
}
