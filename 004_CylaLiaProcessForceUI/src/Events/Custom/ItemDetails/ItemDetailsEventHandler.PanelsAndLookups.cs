/*
 * Serves the "DORBEFEN_ItemDetails" form by accepting only its item events, forwarding its
 * activation to BusinessPartnerRelationsForm and providing helpers for the rest of the partial
 * class. The helpers find a matrix's first selected row, build choose-from-list conditions that
 * match any of a list of codes, and resolve property and word table codes. They also map a clicked
 * tab to its pane level and settings matrix, and create the form resize info from the form's XML
 * definition.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only for events whose FormTypeEx equals "DORBEFEN_ItemDetails".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemDetails";
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Activation of this form is passed on to BusinessPartnerRelationsForm as its parent
            // form.
            BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        /// <summary>
        /// Returns the 1-based index of the first selected row, or -1 when the matrix has no rows
        /// or none is selected; for example, with rows 3 and 5 selected it returns 3. If the item
        /// is not a matrix, the as cast yields null and reading RowCount throws.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            SAPbouiCOM.Matrix matrix = form.Items.Item(matrixUid).Specific as SAPbouiCOM.Matrix;
            int selected = -1;
            for (int i = 1; i <= matrix.RowCount; i++)
            {
                if (matrix.IsRowSelected(i))
                {
                    selected = i;
                    break;
                }
            }

            return selected;
        }
        /// <summary>
        /// Builds Code conditions joined by OR inside one outer bracket; for codes a, b, c it
        /// yields ((Code=a) OR (Code=b) OR (Code=c)). An empty list gives an empty Conditions.
        /// </summary>
        private Conditions SetCflConditions(List<string> codes)
        {
            try
            {
                Conditions cnds = new Conditions();
                for (var index = 0; index < codes.Count; index++)
                {
                    var code = codes[index];
                    Condition cnd = cnds.Add();

                    // Only the first condition opens the extra outer bracket, so the brackets
                    // opened and closed stay balanced.
                    if (index == 0) cnd.BracketOpenNum = 2;
                    else cnd.BracketOpenNum = 1;
                    cnd.Alias = "Code";
                    cnd.Operation = BoConditionOperation.co_EQUAL;
                    cnd.CondVal = code;
                    // Each condition except the last closes its own bracket and links to the next
                    // with OR. The last closes its own bracket and the outer one. A single code
                    // opens two brackets and closes two, giving ((Code=a)).
                    if (index != codes.Count - 1)
                    {
                        cnd.BracketCloseNum = 1;
                        cnd.Relationship = BoConditionRelationship.cr_OR;
                    }
                    else cnd.BracketCloseNum = 2;
                }

                return cnds;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Null or empty input returns an empty string without a lookup; otherwise the table code
        /// comes from ItemUtils, called with an empty first argument.
        /// </summary>
        private string GetPropertyCode(string prpCode)
        {
            if (string.IsNullOrEmpty(prpCode)) return string.Empty;
            return ItemUtils.ItemDetails.GetItemDetailPropertyTableCode("", prpCode);
        }
        /// <summary>
        /// Loads the item property whose key is code, walks its Words lines and collects the word
        /// table code of each line with a non-empty U_WordCode. Lines with an empty word code are
        /// skipped, and a null or empty code returns an empty list.
        /// </summary>
        private List<string> GetPropertyWordCodes(string code)
        {
            if (string.IsNullOrEmpty(code)) return new List<string>();
            try
            {

                List<string> wordCodes = new List<string>();
                var item = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ITEM_PROPERTY) as IItemProperty;
                item.GetByKey(code);

                for (int i = 0; i < item.Words.Count; i++)
                {
                    // U_WordCode reads the current line, so the line must be set before it is
                    // read.
                    item.Words.SetCurrentLine(i);
                    if (!string.IsNullOrEmpty(item.Words.U_WordCode))
                    {
                        wordCodes.Add(GetWordCode(item.Words.U_WordCode));
                    }
                }
                return wordCodes;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Mirrors GetPropertyCode but resolves the code through QualityControlTools; null or empty
        /// input returns an empty string.
        /// </summary>
        private string GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode)) return string.Empty;

            return API.Documents.QualityControl.QualityControlTools.GetWordTableCode("", wordCode);
        }

        /// <summary>
        /// Each known tab UID sets a pane level from 1 to 12 inside a freeze, and any other UID
        /// changes nothing. Most tabs enable form settings and point them at that tab's matrix. The
        /// idtBatTab and CostingTab tabs disable settings. The idtPldTab tab enables settings
        /// without setting MatrixUID, so the matrix chosen earlier stays in place.
        /// </summary>
        private void SwitchPanels(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                //change pane based on selected tab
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
                    form.Settings.Enabled = true;
                    // The inventory tab's matrix is "invWhsMtx", which breaks the idt...Mtx naming
                    // used by the other tabs.
                    form.Settings.MatrixUID = "invWhsMtx";
                    form.PaneLevel = 10;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "idtPldTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.PaneLevel = 11;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "CostingTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 12;
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // A failure is only shown on the status bar and is not rethrown.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_SwitchingPanelsError", e.Message);
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from Environment.CurrentDirectory, so the XML is found only if the
            // process's working directory holds the UI folder when this runs.
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemDetails\\DORBEFEN_ItemDetailsForm.xml");
        }
    }
}
