/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_OIGroup by routing item data
 * through an item group document object created by UdoFactoryClass. A link press opens the form
 * behind menu DORBEFEN_38 and searches it for the group code. A choose-from-list pick writes a
 * code and name back to the form, and a validated field triggers a form-to-document-to-form round
 * trip. The resizer built in OnFormLoadAfter is used by OnFormResizeAfter, and the two share the
 * isFormResizedForInitialization flag, so the load handler must run before a resize can rescale
 * items.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    using System;
    using CylaLia.Core;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Database.QueryManagers;
    using CylaLia.Core.Support;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using System.Collections.Generic;
    using CylaLia.Core.Connection;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using Events.Helpers;
    using API.Documents.ItemGroup;

    [EnableEvent("DORBEFEN_OIGroup")]
    partial class ItemGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupEventHandler()
        {
            // Starts true so that the first resize event after construction only clears the flag
            // and does not rescale.
            isFormResizedForInitialization = true;
            // Only item UIDs in this list trigger the refresh in OnValidateAfter, and the
            // constructor leaves it empty.
            ItemsToValidate = new List<string>();

        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            if(itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                Form sapControl = itemEvent.CurrentForm;
           
                // The document is created with an empty key and filled from the current form, so
                // that U_GGrpCode reflects what is on screen and not stored data.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                ((UIUDOBean)udo).LoadFromForm(sapControl);


                string code = udo.U_GGrpCode;

                // Activating the menu opens the target form, and the next line depends on that
                // form then being the active one.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();

                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The search only runs with the form in find mode: the code goes into oprCodBox,
                // and clicking item "1" starts the find.
                form.Mode = BoFormMode.fm_FIND_MODE;
                ((EditText)form.Items.Item("oprCodBox").Specific).Value = code;
                    form.Items.Item("1").Click();
                // Cancels the default handling of the link press, since the search above replaces
                // it.
                SetBubbleEvent(false);
            }
            }
            catch (Exception ex)
            {
                throw;
            }

          

        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form sapControl = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown of matrix loads to cancel.
                    // For example, with a value of "2" the next two loads are cancelled, leaving
                    // "1" and then "0".
                    int loadValue = Convert.ToInt32(sapControl.DataSources.UserDataSources.Item("Load").Value);

                    if (loadValue > 0)
                    {
                        SetBubbleEvent(false);
                        sapControl.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
                    }
                }
                catch { }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only when the value really changed and the item is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form sapControl = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing the form hides the intermediate redraws while the form is read
                        // into the document and written back.
                        sapControl.Freeze(true);
                        var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                        ((UIUDOBean)udo).LoadFromForm(sapControl);
                        ((UIUDOBean)udo).LoadToForm(sapControl);
                    }
                    catch (Exception ex)
                    {
                        // Errors from the round trip are shown in the status bar and not rethrown,
                        // so a failed refresh does not stop the validate event.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {

                        // Unfreezes the form in every case, including after an error, so that it
                        // is never left frozen.
                        sapControl.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    string templateName = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // Reads the default height and width for items prefixed DORBEFEN_OIGroup_ from
                    // the XML template, found relative to the process's current directory.
                    var horizontal = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + templateName, "DORBEFEN_OIGroup_");
                    var vertical = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + templateName, "DORBEFEN_OIGroup_");
                    // If either value is zero, or reading throws (see catch below), the fixed pair
                    // 330, 520 is used instead.
                    if (horizontal == 0 || vertical == 0)
                        rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new Helpers.RectangleResizer(horizontal, vertical);
                }
                catch (Exception ex)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }

                // Makes the resize event that follows form load only reset the flag, so the layout
                // from the template stays as loaded.
                isFormResizedForInitialization = true;

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Rescales the "Rect" items only on after-action resizes that are not the first
                // one after load or construction; every call clears the flag.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form sapControl = itemEvent.CurrentForm;
                    rectangleResizer.Resize(sapControl, new string[] { "Rect" });
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent innerEvent = itemEvent.CFL_Event;
                // Returns when the choose-from-list closed with nothing selected.
                if (innerEvent.SelectedObjects == null)
                    return;
                string chooseFromListUID = innerEvent.ChooseFromListUID;
                switch (chooseFromListUID)
                {
                    // Only CFL_1 is handled, and any other choose-from-list falls through with no
                    // effect.
                    case "CFL_1":
                        {
                            Form sapControl = itemEvent.CurrentForm;
                            try
                            {
                                sapControl.Freeze(true);

                                // Takes the code and name from the first selected row only, at
                                // index 0.
                                string code = innerEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                                string name = innerEvent.SelectedObjects.GetValue("U_GrpName", 0);

                                IItemGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                                ((UIUDOBean)udo).LoadFromForm(sapControl);
                                // The code is set through the document object and written back to
                                // the form, while the name goes straight into the "GroupName" user
                                // data source.
                                udo.U_GGrpCode = code;
                                ((UIUDOBean)udo).LoadToForm(sapControl);

                                FormTools.SetUDSValue(sapControl, "GroupName", name);
                                // Marks the form as changed so the selection can be saved: a form
                                // in OK mode becomes update mode, and a form in add mode stays in
                                // add mode.
                                if (sapControl.Mode != BoFormMode.fm_ADD_MODE)
                                    sapControl.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            catch (Exception ex)
                            {
                                throw;
                            }
                            finally
                            {
                                sapControl.Freeze(false);
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This handler takes only events from forms of type DORBEFEN_OIGroup.
                return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
