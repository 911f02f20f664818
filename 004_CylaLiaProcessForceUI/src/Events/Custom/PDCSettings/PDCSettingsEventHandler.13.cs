/*
 * Handles item events of the PDC settings form: resizing, enabling the resource code field, and
 * picking or clearing a task-list query and a resource code. Every edit follows the same steps:
 * create a bean, load it from the form, change fields, then LoadToForm so the bean writes the
 * result back. Task-list picking replaces the standard choose-from-list with DataSelectorForm, and
 * the selection returns through OnDataSelectionAfter. Edits made while the form is in OK mode
 * switch it to Update mode so they can be saved.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsEventHandler : ApplicationItemEvent
    {
        public PDCSettingsEventHandler():base()
        {
            // The resize layout is read once per handler instance from the form's XML under the
            // working directory.
            this.InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PDCSettings\DORBEFEN_PDCSettingsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            // Hidden forms are not resized.
            if (frm.Visible)
            {
                this.formresizer.Resize(ref frm);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PDCSettings";
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "dftSchCbx")
            {
                Form frm = itemEvent.CurrentForm;
                var dftSch = frm.Items.Item("dftSchCbx");

                ComboBox comboBox = (ComboBox)dftSch.Specific;

                var resCode = frm.Items.Item("rscCodeTxB");

                // The value is trimmed first, so " R " also enables the resource code box. Any
                // other value, empty included, disables it.
                if (comboBox.Value.Trim() == "R")
                {
                    resCode.Enabled = true;
                }
                else
                {
                    resCode.Enabled = false;
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Selector results are matched by the master form's type, because this callback has no
            // item event form.
            if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings")
            {
                // Null Values does nothing. An empty collection means the user cleared the
                // selection.
                if (evargs.Values != null)
                {
                    var clean = false;
                    if (evargs.Values.Count == 0)
                    {
                        clean = true;
                    }

                    try
                    {
                        // The master form is found by the UID carried in the event args.
                        Form masterForm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);

                        // Only OK mode is switched to Update mode. Add mode and other modes are
                        // left alone.
                        if (masterForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            masterForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;

                        (bean as UIUDOBean).LoadFromForm(masterForm);
                        if (clean)
                        {
                            // -1 and an empty query name mark "no task list".
                            bean.U_TaskListID = -1;
                            bean.QueryName = "";
                        }
                        else
                        {
                            // Only the first selected row is used. IntrnalKey and QName are
                            // columns of the query built in OnChooseFromListBefore.
                            bean.U_TaskListID = (int)evargs.Values.First().Value["IntrnalKey"];
                            bean.QueryName = (string)evargs.Values.First().Value["QName"];
                        }
                        (bean as UIUDOBean).LoadToForm(masterForm);
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown with the same message and the original as
                        // inner exception.
                        throw new Exception(ex.Message, ex);
                    }
                }
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflev = itemEvent.CFL_Event;

            // Only the "IC" list is replaced. Other choose-from-lists keep their standard
            // behaviour.
            if (cflev.ChooseFromListUID == "IC")
            {
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                // Lists user queries with their category name, joined on the query category. The
                // hidden IntrnalKey column provides the task list ID.
                DataSelectorForm.DataTable = @"select ""CatName"",""QName"", t0.""IntrnalKey"" 
            from ouqr t0
            inner
            join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";
                DataSelectorForm.MultipleSelection = false;
                DataSelectorForm.InfoMessage = "";
                DataSelectorForm.FormUid = FormUID;
                DataSelectorForm.GridCaptions = new string[]
                {
                    Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"), Translation.GetTranslatedMessage("DORBEFEN_QRY_Name")
                };
                // Three flags for the three columns: the two captioned columns are shown and
                // IntrnalKey is hidden.
                DataSelectorForm.GridVisibles = new bool[]
                {
                    true, true,false
                };
                DataSelectorForm.OpenForm(cflev.ChooseFromListUID, itemEvent, true);
                // Cancelling stops the standard choose-from-list window from opening in place of
                // the selector.
                base.SetBubbleEvent(false);
            }
        }


        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed "tsklst" field that is now empty clears the task list ID and query
            // name. A non-empty value is left as it is.
            if (itemEvent.ItemChanged)
            {
                if (itemEvent.ItemUID == "tsklst")
                {
                    var value = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText).Value;

                    if (string.IsNullOrEmpty(value))
                    {
                        var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;

                        (bean as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                        bean.U_TaskListID = -1;
                        bean.QueryName = "";

                        (bean as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                    }
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflev = itemEvent.CFL_Event;

            // The resource code is taken from the first selected row only.
            if (cflev.SelectedObjects != null)
            {
                if (cflev.SelectedObjects.Rows.Count > 0)
                {
                    if (cflev.ChooseFromListUID == "CFL_ResCode")
                    {
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;

                        (bean as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);


                        try
                        {
                            bean.U_RscCode = (string)cflev.SelectedObjects.GetValue("U_RscCode", 0);
                        }
                        catch
                        {
                            // If reading U_RscCode throws, the resource code is set to empty
                            // instead.
                            bean.U_RscCode = string.Empty;
                        }

                        (bean as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                    }
                }
            }
        }
    }
}
