/*
 * Handles the UI events of the down time document form: choose-from-list picks, link buttons that
 * open related records, a selector dialog for a MOR row, matrix load suppression and resizing.
 * Most handlers follow one pattern: create an empty down time document through the UDO factory,
 * load it from the current form, change a few fields, and write it back with LoadToForm, so the
 * form's data sources change through the document object rather than item by item. Choosing a MOR
 * takes three steps: OnChooseFromListBefore filters the list by the resource code,
 * OnChooseFromListAfter opens the selector through OpenResourceSelector, and OnDataSelectionAfter
 * copies the chosen row back when its selector type matches.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.Forms.BasicForms.BOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    public partial class DownTimeEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The resize info and the restore helper created here are both used by OnFormResizeAfter,
        /// so they must exist before the first resize event arrives.
        /// </summary>
        public DownTimeEventHandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }
        public void InitializeFormResizeInfo()
        {
            // The resize rules are built from the form definition at this relative path.
            formresizer = new Core.UI.Tools.FormResizeInfo("UI\\Forms\\Custom\\DownTime\\DORBEFEN_DownTimeForm.xml");
        }
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var ev = itemEvent.CFL_Event;
            // SelectedObjects is null when nothing was chosen; the method returns before freezing,
            // so no unfreeze is needed on that path.
            if (ev.SelectedObjects == null)
                return;

            // Freezing keeps the form from repainting while LoadToForm rewrites many fields; the
            // finally block always unfreezes it, even if a case throws.
            itemEvent.CurrentForm.Freeze(true);
            try
            {
                switch (ev.ChooseFromListUID)
                {
                    // Both list IDs set the resource. The document is read with the extra true
                    // argument, as in every case except MOR, then the picked code is set and the
                    // whole document is written back.
                    case "Rsc":
                    case "Rsc1":
                        var dn = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                        dn.LoadFromForm(itemEvent.CurrentForm, true);
                        dn.U_RscCode = ev.SelectedObjects.GetValue("U_RscCode", 0);
                        // The resource name is copied only when the form is not in find mode.
                        if (ev.FormMode != (int)SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            (dn as API.Documents.DownTime.DownTime).ResourceName = ev.SelectedObjects.GetValue("U_RscName", 0);
                        }
                        dn.LoadToForm(itemEvent.CurrentForm);

                        break;
                    // Both reason list IDs fill lines of the Reasons matrix, starting at the row
                    // the list was opened from.
                    case "DORBEFEN_Reason":
                    case "DORBEFEN_Reason.1":
                        var dnl = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                        dnl.LoadFromForm(itemEvent.CurrentForm, true);
                        dnl.Reasons.SetCurrentLine(itemEvent.Row - 1);

                        // For each selected row, the code and name are set on the current line and
                        // then Add is called. With three picks the loop runs for i = 0, 1 and 2.
                        for (var i = 0; i < ev.SelectedObjects.Rows.Count; i++)
                        {
                            dnl.Reasons.U_ReasonCode = ev.SelectedObjects.GetValue("Code", i);
                            (dnl.Reasons as API.Documents.DownTime.DownTimeLines).ReasonName = ev.SelectedObjects.GetValue("Name", i);
                            dnl.Reasons.Add();
                        }

                        dnl.LoadToForm(itemEvent.CurrentForm);
                        break;
                    // The EMPL, CB and RI cases differ only in the target fields. Each stores the
                    // picked empID and a display name made of firstName and lastName joined by one
                    // space.
                    case "EMPL":
                        var dt = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                        dt.LoadFromForm(itemEvent.CurrentForm, true);
                        dt.U_TechnicID = ev.SelectedObjects.GetValue("empID", 0);
                        (dt as API.Documents.DownTime.DownTime).TechnicalNAmew = string.Format("{0} {1}", ev.SelectedObjects.GetValue("firstName", 0), ev.SelectedObjects.GetValue("lastName", 0));
                        dt.LoadToForm(itemEvent.CurrentForm);
                        break;
                    case "CB":
                        var dd = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                        dd.LoadFromForm(itemEvent.CurrentForm, true);
                        dd.U_ClosedBy = ev.SelectedObjects.GetValue("empID", 0);
                        (dd as API.Documents.DownTime.DownTime).Createbyname = string.Format("{0} {1}", ev.SelectedObjects.GetValue("firstName", 0), ev.SelectedObjects.GetValue("lastName", 0));
                        dd.LoadToForm(itemEvent.CurrentForm);
                        break;
                    case "RI":
                        var dr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                        dr.LoadFromForm(itemEvent.CurrentForm, true);
                        dr.U_ReporterID = ev.SelectedObjects.GetValue("empID", 0);
                        (dr as API.Documents.DownTime.DownTime).ReporeterName = string.Format("{0} {1}", ev.SelectedObjects.GetValue("firstName", 0), ev.SelectedObjects.GetValue("lastName", 0));
                        dr.LoadToForm(itemEvent.CurrentForm);
                        break;
                    // Here the document is read without the true argument and only its resource
                    // code is used. Nothing is written to the form; the picked DocEntry and the
                    // resource code go to the selector, and OnDataSelectionAfter fills the form
                    // later.
                    case "MOR":
                        var doc = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                        doc.LoadFromForm(itemEvent.CurrentForm);
                        OpenResourceSelector(itemEvent.FormUID, ev.SelectedObjects.GetValue("DocEntry", 0), doc.U_RscCode);

                        break;
                }
            }
            finally
            {
                // This runs for every list ID, including ones no case matches. A form in OK mode
                // is moved to update mode so the values just written can be saved.
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                itemEvent.CurrentForm.Freeze(false);
            }
        }


        /// <summary>
        /// Configures static properties of DataSelectorForm and then opens it. The properties must
        /// all be set before OpenForm is called.
        /// </summary>
        private void OpenResourceSelector(string UID, int docentry, string resourceCode)
        {
            // The calling form's UID is stored so the selection result can be sent back to this
            // form.
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.FormUid = UID;

            var query2 = new Core.DI.Database.QueryManager { CommandText = ResourceQuery };
            // The SQL takes the MOR DocEntry and the resource code as parameters; a null code is
            // an empty string.
            query2.AddParameter("DocEntry", docentry);
            query2.AddParameter("RscCode", resourceCode ?? string.Empty);
            // The SQL text returned by GetPreparedSQL, not an executed result, is what the
            // selector receives as DataTable.
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.DataTable = query2.GetPreparedSQL();

            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DTRSC_Title");
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.InfoMessage = "";
            // There are seven captions, index-aligned with GridVisibles. U_LineNum, DocEntry and
            // DocNum keep literal captions because they are hidden and are only needed by
            // OnDataSelectionAfter.
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridCaptions = new string[]{"U_LineNum",
                                                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_OprCode"),
                                                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_OprName"),
                                                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_RscCode"),
                                                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_RscName"),
                                                    "DocEntry",
                                                    "DocNum"};

            // Indexes 0, 5 and 6 are hidden; the four translated columns are shown.
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.GridVisibles = new bool[] { false, true, true, true, true, false, false };
            // The dialog is shown even when the query returns a single row, and the user can pick
            // only one row.
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.AutoCallWhenOneResult = false;
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.MultipleSelection = false;
            // Opens the selector for the calling form with the type DORBEFEN_SelectResource, which
            // OnDataSelectionAfter checks for.
            CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm.OpenForm(UID, "DORBEFEN_DownTime", "DORBEFEN_SelectResource", true, "", 0);
        }
        public override void OnDataSelectionAfter(string FormUID, Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            // Selections of other types and empty selections are ignored. The form is found again
            // by UID because this event carries no form object.
            if (evargs.Type == "DORBEFEN_SelectResource" && evargs.Values.Count > 0)
            {
                var form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                var dt = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                dt.LoadFromForm(form, true);
                // Only the first entry is used; with MultipleSelection off there is one. The keys
                // are column names of the selector's result, and Convert.ToInt32 turns the stored
                // values into the integer fields.
                dt.U_MorDE = Convert.ToInt32(evargs.Values.First().Value["DocEntry"]);
                dt.U_MorDN = Convert.ToInt32(evargs.Values.First().Value["DocNum"]);
                dt.U_RscLine = Convert.ToInt32(evargs.Values.First().Value["U_LineNum"]);
                dt.U_OprCode = evargs.Values.First().Value["U_OprCode"].ToString();

                (dt as API.Documents.DownTime.DownTime).MorDe = dt.U_MorDN.ToString();
                dt.LoadToForm(form);
            }
        }
        /// <summary>
        /// The item IDs are distinct, so at most one branch runs. Each branch reads the document,
        /// opens the linked record and cancels the default link action with SetBubbleEvent(false).
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkrscc")
            {
                var dt = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                dt
                    .LoadFromForm(itemEvent.CurrentForm);
                // The stored resource code goes through GetResourceCode before the work center
                // form is opened with it.
                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", API.Tools.ItemUtils.Technology.GetResourceCode("", dt.U_RscCode), API.Core.ObjectTypes.Document_WorkCenter);
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "lnkTransId")
            {
                var dt = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                dt
                    .LoadFromForm(itemEvent.CurrentForm);
                // The production order form is opened by U_MorDE, the DocEntry, not by the DocNum
                // shown to the user.
                API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", dt.U_MorDE.ToString(), API.Core.ObjectTypes.Document_ProductionOrder);
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "lnkopr")
            {
                var dt = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                dt
                    .LoadFromForm(itemEvent.CurrentForm);
                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", API.Tools.ItemUtils.Technology.GetOperationCode("", dt.U_OprCode), API.Core.ObjectTypes.Document_Operation);
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "lnkempl")
            {
                var dt = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                dt
                    .LoadFromForm(itemEvent.CurrentForm);
                // The three employee links open the built-in employee form, keyed by the stored ID
                // converted to a string.
                Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Employee, "", dt.U_TechnicID.ToString());
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "lnkcb")
            {
                var dt = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                dt
                    .LoadFromForm(itemEvent.CurrentForm);
                Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Employee, "", dt.U_ClosedBy.ToString());
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "lnkri")
            {
                var dt = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                dt
                    .LoadFromForm(itemEvent.CurrentForm);
                Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Employee, "", dt.U_ReporterID.ToString());
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Only the rccol column of the Reasons matrix is handled; its 1-based row is changed to a
        /// 0-based line before the reason code is read.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Reasons")
            {
                //this is downtime lines reason
                if (itemEvent.ColUID == "rccol")
                {
                    var dt = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                    dt.LoadFromForm(itemEvent.CurrentForm);
                    dt.Reasons.SetCurrentLine(itemEvent.Row - 1);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_DTReason", dt.Reasons.U_ReasonCode, API.Core.ObjectTypes.MasterData_DowntimeReason);
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Only the MOR list is handled. It needs a resource code on the form; without one an error
        /// shows in the status bar and the list is not opened.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "MOR")
            {
                var dt = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DownTime) as API.Documents.DownTime.IDownTime;
                dt.LoadFromForm(itemEvent.CurrentForm);

                if (string.IsNullOrEmpty(dt.U_RscCode))
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DownTimeResourceCodeRequired"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false); return;
                }
                // The conditions are rebuilt and replaced each time the list opens, so they follow
                // the current resource code.
                itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID).SetConditions(SelectMorConditions(dt.U_RscCode));
            }
        }

        /// <summary>
        /// Finds the distinct DocEntry values of MOR headers with status ST or RL that have at
        /// least one line in the MOR16 table with the given resource code. It turns them into OR
        /// conditions on DocEntry, so entries 12 and 15 give a condition that matches DocEntry 12
        /// or DocEntry 15.
        /// </summary>
        private SAPbouiCOM.Conditions SelectMorConditions(string RscCode)
        {
            var docNums = new List<int>();
            var cmd = new Core.DI.Database.QueryManager();
            cmd.CommandText = @"select distinct t0.""DocEntry"" from ""@DORBEFEN_OMOR"" t0 inner join ""@DORBEFEN_MOR16"" t1 on t0.""DocEntry""=t1.""DocEntry""
where
t0.""U_Status"" in('ST','RL') and t1.""U_RscCode""=@param";
            cmd.AddParameter("param", RscCode);
            using (var rec = cmd.Execute())
            {
                // The loop reads field 0 of each record and moves forward once per row,
                // RecordCount times.
                for (int i = 0; i < rec.RecordCount; i++)
                {
                    docNums.Add(rec.Fields.Item(0).Value);
                    rec.MoveNext();
                }

            }
            // When no order matches, the before event is cancelled, so the list does not open, and
            // an empty Conditions object is still returned.
            if (docNums.Count == 0)
            { SetBubbleEvent(false); return new SAPbouiCOM.Conditions(); }
            return Core.UI.Tools.ChooseFromListConditionTools.AddOrConditions(docNums.Select(o => o.ToString()).ToArray(), "DocEntry");
        }
        /// <summary>
        /// The user data source Load works as a counter. While it holds a positive number, each
        /// matrix load is cancelled and the counter drops by one, so "2" blocks the next two loads
        /// and then loads go through again.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                int ld = 0;
                // A value that is not a number leaves loading alone. Any exception, such as a
                // missing data source, is caught, and the load proceeds.
                if (Int32.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out ld))
                {
                    if (ld > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (ld - 1).ToString();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Nothing is done while the restore helper's DisableEventAfterResize flag is set.
        /// Otherwise the helper handles the event first, and the layout rules are applied only to a
        /// visible form.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize) return;
            var formToResize = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(formToResize, ref itemEvent);
            if (formToResize.Visible == true)
                formresizer.Resize(ref formToResize);
        }

        /// <summary>
        /// The porDNmBox item is editable only in find mode and is disabled in every other mode.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var caller = menuEvent.CurrentForm.Items.Item("porDNmBox");
            if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                caller.Enabled = true;
            else
                caller.Enabled = false;
        }
        /// <summary>
        /// The comparison is an exact, case-sensitive string match on FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler applies only to forms of type DORBEFEN_DownTime.
            return (itemEvent.FormTypeEx == "DORBEFEN_DownTime");
        }
    }
}
