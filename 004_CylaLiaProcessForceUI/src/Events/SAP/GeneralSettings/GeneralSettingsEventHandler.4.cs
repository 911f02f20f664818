/*
 * Handles events on the SAP form of type "138" so the user can pick a user query and get a
 * filtered item list. Before a choose-from-list opens, "IC" is redirected to a custom data
 * selector that lists user queries (OUQR) with their categories (OQCN). "CFL_MrpDumbHItemCode"
 * instead gets filter conditions on items. When the selector returns, the chosen query's internal
 * key and name are written into two user data sources on the master form, or cleared if nothing
 * came back. OnDataSelectionAfter reads back the "IntrnalKey" and "QName" columns of that selector
 * query.
 */
using CylaLia.Core.Annotations;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ArgumentObjects;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Tools.Menu;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Events.SAP;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.SAP.Document;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    [EnableEvent("138")]
    class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Only selections whose master form is of type "138" are handled; all others are
            // ignored.
            if (evargs.MasterFormTypeEx == "138")
            {
                if ((SortedList<int, System.Collections.Generic.Dictionary<string, object>>)evargs.Values != null)
                {
                    bool DeleteSelectedKey = false;
                    // An empty selection list is treated as clearing the stored query rather than
                    // as an error.
                    if (((SortedList<int, System.Collections.Generic.Dictionary<string, object>>)evargs.Values).Count == 0)
                    {
                        DeleteSelectedKey = true;
                    }
                    try
                    {
                        SAPbouiCOM.Form GeneralSettingForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                        string IntKey = "";
                        string Name = "";

                        // Switching an OK-mode form to update mode marks it as modified, so the
                        // changed data source values can be saved; other modes are left untouched.
                        if (GeneralSettingForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            GeneralSettingForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        if (DeleteSelectedKey)
                        {
                            // Clearing stores "-1" as the key and an empty name.
                            IntKey = "-1";
                            Name = "";

                        }
                        else
                        {
                            // Only the first entry is read, since the selector is opened with
                            // MultipleSelection false. For example, a row with IntrnalKey 12 and
                            // QName "Stock" writes "12" to the key field and "Stock" to the name
                            // field.
                            var selected = ((SortedList<int, System.Collections.Generic.Dictionary<string, object>>)evargs.Values).First();
                            IntKey = selected.Value["IntrnalKey"].ToString();
                            selected = ((SortedList<int, System.Collections.Generic.Dictionary<string, object>>)evargs.Values).First();
                            Name = (string)selected.Value["QName"];
                        }
                        var DS = GeneralSettingForm.DataSources;
                        var userDataSources = DS.UserDataSources;
                        // "U_TlstId" receives the key and "TlstId" the name shown to the user.
                        var udSoruceKeyField = userDataSources.Item("U_TlstId");
                        var udSoruceField = userDataSources.Item("TlstId");
                        udSoruceKeyField.Value = IntKey;
                        udSoruceField.Value = Name;
                        // The COM wrappers for the data sources are released once both values are
                        // set.
                        Memory.ReleaseComObject(udSoruceKeyField, udSoruceField, userDataSources, DS);
                    }
                    catch (Exception e)
                    {
                        // Rethrows with the same message and keeps the original exception as the
                        // inner exception.
                        throw new Exception(e.Message, e);
                    }
                }
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent CFLEvent = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
            if (CFLEvent.ChooseFromListUID == "IC")
            {
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                // Column order matters: the captions cover only category and name, and
                // GridVisibles hides the third column, IntrnalKey, which is still returned for
                // OnDataSelectionAfter.
                DataSelectorForm.DataTable = "select \"CatName\",\"QName\", t0.\"IntrnalKey\" \r\n            from ouqr t0\r\n            inner\r\n            join OQCN t1 on t0.\"QCategory\" = t1.\"CategoryId\"";
                DataSelectorForm.MultipleSelection = false;
                DataSelectorForm.InfoMessage = string.Empty;
                DataSelectorForm.FormUid = FormUID;
                DataSelectorForm.GridCaptions = new string[]{
                        Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty")                            
                        ,Translation.GetTranslatedMessage("DORBEFEN_QRY_Name")

                    };
                DataSelectorForm.GridVisibles = new bool[] { true, true,false };
                DataSelectorForm.OpenForm(CFLEvent.ChooseFromListUID, itemEvent, true);
                // Stopping the event after the custom selector opens keeps the standard
                // choose-from-list from opening as well.
                SetBubbleEvent(false);

            }
            if (CFLEvent.ChooseFromListUID == "CFL_MrpDumbHItemCode")
            {
                SAPbouiCOM.ChooseFromList CFL = (SAPbouiCOM.ChooseFromList)(itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID));
                SAPbouiCOM.Conditions CFLConds;
                CFLConds = (SAPbouiCOM.Conditions)ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions);
                // When OADM's ContInvnt setting is "Y", an extra condition restricts items to
                // EvalSystem "S".
                if (CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "OADM", "ContInvnt") == "Y")
                {
                    SAPbouiCOM.Condition CFLCond = CFLConds.Add();
                    CFLCond.BracketOpenNum = 1;
                    CFLCond.BracketCloseNum = 1;
                    CFLCond.CompareFields = false;
                    CFLCond.ComparedAlias = "";
                    CFLCond.CondEndVal = "";
                    CFLCond.CondVal = "S";
                    CFLCond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    CFLCond.Alias = "EvalSystem";
                    CFLCond.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
                }
                // InvntItem must equal "Y" and every other flag here must equal "N". As a result,
                // only inventory items pass that are not sales, purchase, asset, batch-managed,
                // serial-managed or phantom items.
                List<string> ls = new List<string>();
                ls.Add("InvntItem");
                ls.Add("SellItem");
                ls.Add("PrchseItem");
                ls.Add("AssetItem");
                ls.Add("ManBtchNum");
                ls.Add("ManSerNum");
                ls.Add("Phantom");
                foreach (string l in ls)
                {
                    SAPbouiCOM.Condition CFLCond = CFLConds.Add();
                    CFLCond.BracketOpenNum = 1;
                    CFLCond.BracketCloseNum = 1;
                    CFLCond.CompareFields = false;
                    CFLCond.ComparedAlias = "";
                    CFLCond.CondEndVal = "";
                    CFLCond.CondVal = l == "InvntItem" ? "Y" : "N";
                    CFLCond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                    CFLCond.Alias = l;
                    CFLCond.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
                }
                // The final condition requires a default warehouse and closes the chain with
                // cr_NONE, while every earlier condition links with AND.
                SAPbouiCOM.Condition CFLCond2 = CFLConds.Add();
                CFLCond2.BracketOpenNum = 1;
                CFLCond2.BracketCloseNum = 1;
                CFLCond2.CompareFields = false;
                CFLCond2.ComparedAlias = "";
                CFLCond2.CondEndVal = "";
                CFLCond2.CondVal = "";
                CFLCond2.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_NULL;
                CFLCond2.Alias = "DfltWH";
                CFLCond2.Relationship = SAPbouiCOM.BoConditionRelationship.cr_NONE;
                // The conditions are applied each time, just before this list opens.
                CFL.SetConditions(CFLConds);

            }
        }
    }
}
