/*
 * Handles choose-from-list events on the additional batch details form, narrowing or replacing
 * each list's choices before it opens. For the quality control test list it loads the form into a
 * document object, looks up retest protocol codes for the item and revision, and turns them into
 * OR conditions. Word code lists are limited to the word codes of the selected line's property,
 * and the country list to the item's origins. The revision list is replaced by a data selector
 * form built from a query. The constructor prepares form resize data from the form's XML layout
 * before any event is handled.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public class AdditionalBatchDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up resize state and an empty validation list; InitializeFormResizeInfo runs here,
        /// so formresizer exists before any resize work.
        /// </summary>
        public AdditionalBatchDetailsEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        [LogAttribute]
        public void InitializeFormResizeInfo()
        {
            // The path is relative to the process working directory, so the layout file must sit
            // under UI\Forms\Custom\AdditionalBatchDetails there.
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\AdditionalBatchDetails\\DORBEFEN_AdditionalBatchDetailsForm.xml");
        }
        /// <summary>
        /// Returns the retest test protocol template codes for an item and revision, in recordset
        /// order; an empty list means none match.
        /// </summary>
        private List<string> GetTestProtocols(string itemCode, string revCode)
        {
            var q = new QueryManager();
            q.SimpleTableName = "@DORBEFEN_OTCL";
            q.SetSimpleResultFields(new[] { "Code" });
            q.SetSimpleWhereFields(new[] { "U_ItemCode", "U_RevCode", "U_TrsInvBtchReTest" });
            var result = new List<string>();
            string revision = revCode;
            // With no revision given, the item's default revision is taken from the first field of
            // the default revision query and used instead.
            if (string.IsNullOrEmpty(revCode))
            {
                using (var defRs = ItemDetailsQueries.GetDefaultRevision(string.Empty, itemCode))
                {
                    revision = defRs.Fields.Item(0).Value;
                }
            }
            // Filters by the company date together with item and revision; the using block
            // disposes the recordset even when reading throws.
            using (CTRecordset rs = API.Queries.Query.QualityControlQueries.GetTestProtocolTemplatesCodesItemCodeForRetest("", Core.Connection.ConnectionHolder.GetCompanyDate(), itemCode, revision))
            {
                while (!rs.EoF)
                {
                    result.Add(rs.Fields.Item("Code").Value);
                    rs.MoveNext();
                }
                return result;
            }
        }

        /// <summary>
        /// Builds conditions matching any of the protocol codes. For codes A and B the loop yields
        /// ((Code = A) OR (Code = B)): the first condition opens two brackets, the last closes two,
        /// and every condition but the last is joined to the next by OR.
        /// </summary>
        private SAPbouiCOM.Conditions GetTestProtocolConditions(string itemCode, string revCode)
        {
            var q = GetTestProtocols(itemCode, revCode);
            // No codes gives an empty conditions object, which the caller detects through its
            // Count.
            if (q.Count == 0)
                return (SAPbouiCOM.Conditions)System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new System.Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

            SAPbouiCOM.Conditions conditions = (SAPbouiCOM.Conditions)System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new System.Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
            for (var i = 0; i < q.Count; i++)
            {
                var c = conditions.Add();
                c.BracketOpenNum = 1;
                if (i == 0)
                    c.BracketOpenNum += 1;
                c.Alias = "Code";
                c.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                c.CondVal = q[i];
                c.BracketCloseNum = 1;

                if (i == q.Count - 1)
                    c.BracketCloseNum += 1;
                else
                    c.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
            }
            return conditions;
        }

        /// <summary>
        /// Runs before a choose-from-list opens and adjusts it by list UID; any other UID is left
        /// untouched.
        /// </summary>
        [LogAttribute]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            switch (itemEvent.CFL_Event.ChooseFromListUID)
            {
                case "CFL_CreateQualityControlTest":
                    try
                    {
                        // Freezing stops the form redrawing while it is read; the finally block
                        // unfreezes it even if loading or the query throws.
                        currentForm.Freeze(true);
                        var abd = (IAdditionalBatchDetails)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails);
                        (abd as API.Core.UIUDOBean).LoadFromForm(currentForm);
                        var uiForm = currentForm.ChooseFromLists.Item("CFL_CreateQualityControlTest");
                        var testProtocolCond = GetTestProtocolConditions(abd.U_ItemCode, abd.U_Revision);
                        // When no protocol matches, an error is shown and the event is cancelled,
                        // and the empty conditions are still applied to the list.
                        if (testProtocolCond.Count == 0)
                        {
                            Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ABDT_NoMatchingTestProtocolsInfo");
                            SetBubbleEvent(false);
                        }
                        uiForm.SetConditions(testProtocolCond);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                    break;
                case "CFL_WordCode":
                case "CFL_WordCode2":
                    var _form = itemEvent.CurrentForm;
                    try
                    {
                        _form.Freeze(true);
                        var abd = (IAdditionalBatchDetails)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails);
                        (abd as API.Core.UIUDOBean).LoadFromForm(_form);
                        ((API.Core.IUDOChildBean)abd.Properties).SetCurrentLine(itemEvent.Row - 1);
                        // The property code is read from the matrix line the event came from; the
                        // code shifts itemEvent.Row down by one, so row 3 maps to line index 2.
                        var prpCode = abd.Properties.U_PrpCode;
                        // Without a property there are no word codes to offer, so the list is
                        // cancelled; break leaves the switch through the finally block, which
                        // still unfreezes the form.
                        if (string.IsNullOrEmpty(prpCode))
                        {
                            SetBubbleEvent(false);
                            break;
                        }
                        var conditions = Core.UI.Tools.ChooseFromListConditionTools.AddOrConditions(API.Tools.ItemUtils.ItemDetails.GetListOfWordCodesForProperty(string.Empty, prpCode).ToArray(), "U_WordCode");
                        _form.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID).SetConditions(conditions);
                    }
                    finally
                    {
                        _form.Freeze(false);
                    }
                    break;
                case "CFL_RevCode":
                    var itemItems = itemEvent.CurrentForm.Items;
                    var idtItItem = itemItems.Item("idtItCTbx");
                    SAPbouiCOM.EditText itemEt = idtItItem.Specific as SAPbouiCOM.EditText;
                    try
                    {
                        // The item code from the idtItCTbx text box goes into the query text with
                        // each single quote doubled, so O'Ring becomes O''Ring inside the literal;
                        // a null value becomes an empty string.
                        string dataTable = $"SELECT \"U_Code\", \"U_Description\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_ParentItemCode\" = '{(itemEt.Value ?? string.Empty).Replace("'", "''")}'";
                        // These settings are assigned on the DataSelectorForm type itself, so all
                        // of them are set here before OpenForm is called.
                        Forms.Custom.DataSelector.DataSelectorForm.AutoCallWhenOneResult = false;
                        Forms.Custom.DataSelector.DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RevisionsList");
                        Forms.Custom.DataSelector.DataSelectorForm.DataTable = dataTable;
                        Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = false;
                        Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = string.Empty;
                        Forms.Custom.DataSelector.DataSelectorForm.FormUid = itemEvent.FormUID;
                        Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsRevisionCode"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_IDT_Description") };
                        Forms.Custom.DataSelector.DataSelectorForm.OpenForm("CFL_RevCode", itemEvent, true);
                        // The standard list is cancelled because the data selector form takes its
                        // place.
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        // Releases the COM objects for the text box, its item and the item
                        // collection whether or not opening the selector succeeded.
                        Core.DI.Tools.Memory.ReleaseComObject(itemEt, idtItItem, itemItems);
                    }
                    break;
                case "DORBEFEN_CountryCode":
                    var items = itemEvent.CurrentForm.Items;
                    var item = items.Item("idtItCTbx");
                    SAPbouiCOM.EditText et = item.Specific as SAPbouiCOM.EditText;
                    try
                    {
                        SAPbouiCOM.ChooseFromList cfl = currentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID);
                        var list = ItemDetailsQueries.GetOrigins(string.Empty, et.Value);
                        // With origins found, only those codes are offered; otherwise a fresh
                        // conditions object with no entries is set, replacing any earlier filter
                        // on the list.
                        if (list.Any())
                        {
                            var cond = Core.UI.Tools.ChooseFromListConditionTools.AddOrConditions(list.ToArray(), "Code");
                            cfl.SetConditions(cond);
                        }
                        else
                        {
                            SAPbouiCOM.Conditions conds = Core.Connection.ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions);
                            cfl.SetConditions(conds);
                        }
                    }
                    finally
                    {
                        // Releases the text box, its item and the item collection in every case,
                        // as in the revision branch.
                        Core.DI.Tools.Memory.ReleaseComObject(et, item, items);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
