/*
 * Adds batch and serial generation entries to the right-click menu of the document forms listed in
 * a static lookup table, then takes them off again once the click is handled. The instance
 * constructor fills the table, keyed by form type, with a tuple per form. The before-click handler
 * reads each form's matrix rows and adds an entry for each manage type it finds. The after-click
 * handler removes whatever was added, so every right-click starts again from the form's own menu.
 */
using CylaLia.Core.Licencing;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events.EventArgs;


namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [CylaLia.Core.UI.Attributes.EnableEvent()]

    public class BatchGeneratorContextNenuInitializer : ApplicationRightClickEvent
    {
        // The context menu entries this initializer adds, as the batch generator's menu handler
        // answers them.
        public const string StartGenratingMenuItem = "DORBEFEN_GenerateBatches";
        public const string StartGeneratingSerialsMenuItem = "DORBEFEN_GenerateSerials";

        /// <summary>
        /// Keyed by form type. In this class only Item2 (the matrix item id) and Item3 (the
        /// item-code column id) of each tuple are read.
        /// </summary>
        public static Dictionary<string, Tuple<string, string, string, string, int, string>> FormInformation =new Dictionary<string, Tuple<string, string, string, string, int, string>>();
        /// <summary>
        /// Dictionary.Add throws on a key that is already present, so a second instance would throw
        /// here because the static table still holds the first instance's entries.
        /// </summary>
        public BatchGeneratorContextNenuInitializer() : base()
        {
            FormInformation.Add("143", new Tuple<string, string, string, string, int, string>("PDN1", "38", "1", "10002117",13, ""));
            FormInformation.Add("141", new Tuple<string, string, string, string, int, string>("PCH1", "38", "1", "10002117", 13, ""));
            FormInformation.Add("721", new Tuple<string, string, string, string, int, string>("IGN1", "13", "1", "10001028", 11, ""));
            FormInformation.Add("1474000005",
                new Tuple<string, string, string, string,  int, string>(
                    "IQI1",
                    "1470000014",
                    "1470000001",
                    "1470000011",
                    1,
                    "6034"
                    )
            );    
            FormInformation.Add("1474000006",
                new Tuple<string, string, string, string, int, string>(
                    "IQR1",
                    "1470000022",
                    "1470000001",
                    "1470000011",
                    22,
                    ""
                    )
            );
            FormInformation.Add("1474000001",
                new Tuple<string, string, string, string, int, string>(
                    "INC1",
                    "1470000021",
                    "1470000001",
                    "1470000013",
                    8,
                    ""
                    )
            );
           


        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Two of the registered form types are skipped here. Only the other four keys can ever
            // receive these menu entries.
            if (formTypeEx != "1474000006" && formTypeEx != "1474000001" && FormInformation.Keys.Contains(formTypeEx))
            {
                var form = eventInfo.CurrentForm;
                // Entries are offered only while the form is in add mode. In other modes the menu
                // is left unchanged.
                if (form.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // These flags keep each entry from being added more than once, even when many
                    // rows qualify.
                    bool AddItem = false;
                    bool AddSerialForItem=false;
                    var mtx = (Matrix)form.Items.Item(FormInformation[form.TypeEx].Item2).Specific;
                    var cnt = mtx.RowCount;
                    // Matrix rows are 1-based, hence i + 1. Example: with three rows where row 1
                    // is blank, row 2 holds a "B" item and row 3 an "S" item, both entries are
                    // added and the blank row is skipped.
                    for (int i = 0; i < cnt; i++)
                    {
                        string itemcode = ((EditText)mtx.GetCellSpecific(FormInformation[form.TypeEx].Item3, i + 1)).Value.Trim();
                        if (!string.IsNullOrEmpty(itemcode))
                        {
                            // The manage type is looked up per row. The first argument is always
                            // empty in this class.
                            if (CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, itemcode)=="B")
                            {
                                if (!AddItem)
                                {
                                    var result = CylaLia.Core.Licencing.PermissionsManager.ReturnUserLicence();
                                    // The batch entry also needs one of these licence values or
                                    // trial mode. Without them a batch row adds nothing, and later
                                    // batch rows still repeat this check.
                                    if (result == "CT_LimitedCrm"
                                        || result == "CT_LimitedFinancial"
                                        || result == "CT_LimitedLogistics"
                                        || result == "CT_Professional"
                                        || Core.Licencing.PermissionsManager.TrialMode
                                        )
                                    {
                                        form.Menu.Add(StartGenratingMenuItem, Translation.GetTranslatedMessage("DORBEFEN_GeneratebatchesMenuUid"), BoMenuType.mt_STRING, 1);
                                        AddItem = true;
                                    }
                                }
                            }
                            // The serial entry has no licence check. A row whose type is neither
                            // "B" nor "S" adds nothing.
                            if (CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, itemcode) == "S")
                            {
                                if (!AddSerialForItem)
                                {
                                    form.Menu.Add(StartGeneratingSerialsMenuItem, Translation.GetTranslatedMessage("DORBEFEN_GenerateSerialsMenuUid"), BoMenuType.mt_STRING, 1);
                                    AddSerialForItem = true;
                                }
                            }
                        }
                    }

 
                }
            }
        }

        /// <summary>
        /// Removal runs for the same form types as the before handler, regardless of form mode.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != "1474000006" && formTypeEx != "1474000001" && FormInformation.Keys.Contains(formTypeEx))
            {
                var form = eventInfo.CurrentForm;

                // Exists is checked because an entry is only present when a qualifying row was
                // found in add mode.
                if (form.Menu.Exists(StartGenratingMenuItem))
                    form.Menu.RemoveEx(StartGenratingMenuItem);
                if (form.Menu.Exists(StartGeneratingSerialsMenuItem))
                    form.Menu.RemoveEx(StartGeneratingSerialsMenuItem);
            }
         
        }
        

        /// <summary>
        /// Runs before any instance constructor, so the table starts empty when the instance
        /// constructor fills it.
        /// </summary>
        static BatchGeneratorContextNenuInitializer()
        {
            FormInformation = new Dictionary<string, Tuple<string, string, string, string, int, string>>();
        }
    }



}
