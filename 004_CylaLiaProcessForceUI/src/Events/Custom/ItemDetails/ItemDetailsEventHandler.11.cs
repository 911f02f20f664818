/*
 * Handles user-interface events for forms whose FormTypeEx is "DORBEFEN_ItemDetails" and holds the
 * helpers those handlers use. HandleEvent claims matching events, and the activate-after handler
 * passes activation on to BusinessPartnerRelationsForm. GetSelectedRow reads a matrix selection.
 * GetPropertyCode, GetPropertyWordCodes and GetWordCode turn property and word codes into table
 * codes, and SetCflConditions turns a list of codes into one OR-chained condition set for a Choose
 * From List. SwitchPanels maps the clicked tab item to a pane level and to the matrix the form
 * settings apply to. InitializeFormResizeInfo loads the form's resize layout from an XML file into
 * the formresizer field.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Tools;
using System.Linq;
using SapItemGroups = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemGroups;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Tools;
using SAPbobsCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The == operator compares strings ordinally, so the form type must match exactly,
            // including case, for this handler to take the event.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_ItemDetails";
            return result;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The whole activation event is passed on unchanged, and BusinessPartnerRelationsForm
            // decides what to do with it.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        /// <summary>
        /// Gets the row index of selected matrix row
        /// </summary>
        /// <param name="form">form</param>
        /// <param name="matrixUid">matrix UID</param>
        /// <returns>selected row index, -1 if no row is selected</returns>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            // The "as" cast gives null when the item is not a Matrix, and the RowCount read below
            // would then throw.
            Matrix m = form.Items.Item(matrixUid).Specific as Matrix;
            int result = -1;
            // Matrix rows are numbered from 1. The loop stops at the first selected row, so with
            // several rows selected the lowest index wins, and -1 is kept when none is selected.
            for (int i = 1; i <= m.RowCount; i++)
            {
                if (m.IsRowSelected(i))
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the cfl conditions.
        /// </summary>
        /// <param name="codes">The codes.</param>
        /// <returns>Conditions for Choose from List</returns>
        private Conditions SetCflConditions(List<string> codes)
        {
            try
            {
                Conditions returnValue = new Conditions();
                // For codes A, B, C the loop builds ((Code=A) OR (Code=B) OR (Code=C)). A opens
                // two brackets and closes one, B opens and closes one, and C opens one and closes
                // two, so four opens match four closes. A single code gets two opens and two
                // closes, and an empty list returns an empty Conditions collection.
                for (int i = 0; i < codes.Count; i++)
                {
                    Condition condition = returnValue.Add();
                    if (i == 0)
                        condition.BracketOpenNum = 2;
                    else
                        condition.BracketOpenNum = 1;
                    condition.Alias = "Code";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = codes[i];
                    // Only conditions before the last one get an OR relationship, so the chain
                    // never ends on a dangling relationship.
                    if (i != codes.Count - 1)
                    {
                        condition.BracketCloseNum = 1;
                        condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                    }
                    else
                        condition.BracketCloseNum = 2;
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the property code.
        /// </summary>
        /// <param name="prpCode">The prpCode.</param>
        /// <returns>Returns the code of item's property</returns>
        private string GetPropertyCode(string prpCode)
        {
            // An empty or null code returns an empty string without a lookup, and the table lookup
            // is called with an empty first argument.
            if (string.IsNullOrEmpty(prpCode))
                return string.Empty;
            return ItemUtils.ItemDetails.GetItemDetailPropertyTableCode(String.Empty, prpCode);
        }

        /// <summary>
        /// Gets the property word codes.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns>Returns the codes of words from item's property</returns>
        private List<string> GetPropertyWordCodes(string code)
        {
            // An empty or null code gives an empty list, so callers can pass the result to
            // SetCflConditions without a null check.
            if (string.IsNullOrEmpty(code))
                return new List<string>();
            try
            {
                List<string> returnValue = new List<string>();
                // The item property UDO document is loaded by its key. Then each word line whose
                // U_WordCode is not empty is turned into a word table code, in line order, with
                // duplicates kept.
                IItemProperty property = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PF_ItemProperty_UDO) as IItemProperty;
                property.GetByKey(code);
                for (int i = 0; i < property.Words.Count; i++)
                {
                    // U_WordCode is read from the current line, so the line must be selected
                    // before the field is read.
                    property.Words.SetCurrentLine(i);
                    if (!string.IsNullOrEmpty(property.Words.U_WordCode))
                        returnValue.Add(GetWordCode(property.Words.U_WordCode));
                }
                return returnValue;
            }
            catch (Exception ex) { throw ex; }

        }

        /// <summary>
        /// Gets the word code.
        /// </summary>
        /// <param name="wordCode">The word code.</param>
        /// <returns>Returns the code of word from item's property</returns>
        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
                return string.Empty;
            return QualityControlTools.GetWordTableCode(String.Empty, wordCode);
        }


        /// <summary>
        /// Each known tab item sets its own pane level, from 1 for revisions to 12 for costing,
        /// while the form is frozen so the change is drawn once. An unknown ItemUID changes
        /// nothing.
        /// </summary>
        private void SwitchPanels(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "idtRevTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "idtRevMtx";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "idtAttTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "idtAttMtx";
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "idtClsTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "idtClsMtx";
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "idtPrpTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "idtPrpMtx";
                    form.PaneLevel = 4;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "idtGrpTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "idtGrpMtx";
                    form.PaneLevel = 5;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "idtPhTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "idtPhMtx";
                    form.PaneLevel = 6;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "idtTxtTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "idtTxtMtx";
                    form.PaneLevel = 7;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "idtBatTab")
                {
                    // The batch tab turns form settings off and leaves MatrixUID as it was.
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 8;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "idtOgnTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "idtOgnMtx";
                    form.PaneLevel = 9;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "idtInvTab")
                {
                    form.Freeze(true);
                    try
                    {
                        // The inventory data is reloaded each time this tab is chosen. The finally
                        // block unfreezes the form even if loading throws, and the exception then
                        // reaches the outer catch.
                        ItemDetaisGUITools.SetInventoryData(itemEvent.CurrentForm, false);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "invWhsMtx";
                        form.PaneLevel = 10;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "idtPldTab")
                {
                    // Settings stay enabled here, but MatrixUID is not set, so the settings keep
                    // pointing at the matrix of the tab shown before.
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.PaneLevel = 11;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "CostingTab")
                {
                    // The costing tab turns form settings off like the batch tab, with no matrix
                    // assigned.
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 12;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown on the status bar through a message key with the exception text
                // and are not rethrown, so the event flow goes on.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_SwitchingPanelsError", ex.Message);
            }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process working directory with backslash separators,
                // so the XML file is only found when the program runs from its install folder.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemDetails\\DORBEFEN_ItemDetailsForm.xml");
            }
            catch (Exception ex) { throw ex; }

        }

    }
}
