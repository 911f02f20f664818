/*
 * Handles UI events for forms of type DORBEFEN_IText, which edit an item text document whose group
 * code and group name live on the form. Group codes are set through a choose-from-list, cleared
 * through the grpCodCmb field and followed through a link button. Each edit builds an IItemText
 * through UdoFactoryClass, fills it with LoadFromForm, changes it and writes it back with
 * LoadToForm inside a form freeze. OnFormLoadAfter prepares a RectangleResizer and a flag that
 * OnFormResizeAfter uses to skip the first resize, and a Load counter can suppress a number of
 * matrix loads.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event is skipped even before OnFormLoadAfter
        /// runs.
        /// </summary>
        public ItemTextEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// The link button opens the master data form DORBEFEN_40 for the group code on the form.
        /// When the code is empty nothing opens, and in both cases SetBubbleEvent(false) is called
        /// for the press.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID == "grpCodLnk")
            {
                Form form = itemEvent.CurrentForm;
              
                IItemText item = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchControlForm);
                (item as UIUDOBean).LoadFromForm(form);
                if (string.IsNullOrEmpty(item.U_GrpCode))
                {
                    SetBubbleEvent(false);
                    return;
                }
                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_40", item.U_GrpCode, false);
                SetBubbleEvent(false);

            }
        }

        /// <summary>
        /// The Load user data source works as a countdown: with Load = 2, the next two matrix loads
        /// get SetBubbleEvent(false) and the value goes 2 → 1 → 0, after which loads go through. A
        /// missing data source or a value Convert.ToInt32 can't parse is swallowed, and the load is
        /// left alone.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                int num = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (num > 0)
                {
                    SetBubbleEvent(false);
                    var dataSource = form.DataSources.UserDataSources.Item("Load");
                    var newVal = num - 1;
                    dataSource.Value = newVal.ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A changed item listed in ItemsToValidate is round-tripped through the document to
            // refresh the form. The return keeps the grpCodCmb branch from also running for that
            // event.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var item = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchControlForm) as IItemText;
                    (item as UIUDOBean).LoadFromForm(form);
                    (item as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
                return;

            }
            // Clearing grpCodCmb clears both the displayed GroupName and U_GrpCode in the
            // document, so the name and code don't get out of step.
            if (itemEvent.ItemUID == "grpCodCmb")
            {
                Form form = itemEvent.CurrentForm;
                if (String.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                    try
                    {
                        form.Freeze(true);
                        var item = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchControlForm) as IItemText;
                        (item as UIUDOBean).LoadFromForm(form);
                        item.U_GrpCode = "";
                        (item as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

            }

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width come from the form's XML definition. A zero for either, or any
                // exception while reading, falls back to 330 and 520, passed in the same
                // height-then-width order.
                int iH = RectangleResizer.GetDefaultHeight($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                int iW = RectangleResizer.GetDefaultWidth($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                if (iH == 0 || iW == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(iH, iW);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            isFormResizedForInitialization = true;

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on any resize event, including a before-action one. The first
            // resize after construction or load only consumes the flag, and later after-action
            // resizes run Resize on the "Rect" item.
            if (!itemEvent.BeforeAction)
                if (!isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, new string[] { "Rect" });
                }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            // Only the first selected row is used: its Code becomes U_GrpCode and its U_GrpName
            // fills the GroupName data source.
            if (oCFLEvento.SelectedObjects != null)
            {
                Form oForm = itemEvent.CurrentForm;
                oForm.Freeze(true);
                try
                {
                    string val = oCFLEvento.ChooseFromListUID;
                    if (val == "CFL_1")
                    {
                        IItemText item = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchControlForm);
                        (item as UIUDOBean).LoadFromForm(oForm);
                        item.U_GrpCode = oCFLEvento.SelectedObjects.GetValue("Code", 0);
                        (item as UIUDOBean).LoadToForm(oForm);
                        oForm.DataSources.UserDataSources.Item("GroupName").ValueEx = oCFLEvento.SelectedObjects.GetValue("U_GrpName", 0);
                        // Moving from OK to Update mode marks the form as changed, since writing
                        // data sources and the document alone leaves the mode as it was.
                        if (oForm.Mode == BoFormMode.fm_OK_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// GroupName is cleared on every form status change, and any error, such as a missing data
        /// source, is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch (Exception)
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type "DORBEFEN_IText" reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
