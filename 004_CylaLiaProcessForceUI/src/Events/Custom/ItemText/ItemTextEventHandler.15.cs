/*
 * Handles UI events for the item text form. A group-code link press opens the group's master data
 * form, and a choose-from-list pick writes the chosen group code and name into the form. After
 * validation the form is round-tripped through an item-text document: the factory creates the
 * document, LoadFromForm fills it, it may be edited, and LoadToForm writes it back while the form
 * is frozen. A shared flag makes the resize right after construction or load skip the rectangle
 * adjustment, and a "Load" user data source counts matrix loads to cancel.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starts true so the first resize event after construction does not call Resize.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter reloads the form only for item UIDs held in this list.
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    var sapForm = itemEvent.CurrentForm;
                    // The document is built only to read the group code currently shown on the
                    // form.
                    IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText);
                    ((UIUDOBean)doc).LoadFromForm(sapForm);
                    // With no group code the press is cancelled and no form opens.
                    if (string.IsNullOrEmpty(doc.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    FormOpener.OpenMasterDataForm("DORBEFEN_40", doc.U_GrpCode, false);
                    // Cancelling the bubble stops the default handling of the link press after the
                    // master data form has been opened.
                    SetBubbleEvent(false);
                }
            }
            catch 
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This reads the form from the event, so the counter belongs to the form whose
                // matrix loads, whichever form has focus.
                SAPbouiCOM.Form sapForm = itemEvent.CurrentForm;
                try
                {
                    // "Load" holds how many matrix loads to cancel: with a value of 2, the next
                    // two loads are cancelled (2→1, 1→0) and the third proceeds. A missing source
                    // or non-numeric value is swallowed by the inner catch, so the load goes
                    // ahead.
                    int NumberOfLinesToLoad = Convert.ToInt32(sapForm.DataSources.UserDataSources.Item("Load").Value);
                    if (NumberOfLinesToLoad > 0)
                    {
                        SetBubbleEvent(false);
                        sapForm.DataSources.UserDataSources.Item("Load").Value = (NumberOfLinesToLoad - 1).ToString();
                    }
                }
                catch { }
            }
            catch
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
            catch
            {
                throw;
            }
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the value really changed and the item is listed. Reading the form
                // into a document and writing it straight back refreshes every bound field from
                // the document's values.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var sapForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing suppresses redraws during the rewrite. The finally block
                        // unfreezes even when loading fails, and the error goes to the status bar
                        // instead of propagating.
                        sapForm.Freeze(true);
                        IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText) as IItemText;
                        ((UIUDOBean)doc).LoadFromForm(sapForm);
                        ((UIUDOBean)doc).LoadToForm(sapForm);
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        sapForm.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    var sapForm = itemEvent.CurrentForm;
                    // The field is read as an EditText; an empty value means the group was
                    // cleared.
                    if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        // The display name is cleared first so it cannot show a group whose code
                        // is being removed.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            sapForm.Freeze(true);
                            IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText) as IItemText;
                            ((UIUDOBean)doc).LoadFromForm(sapForm);
                            // The document's group code is blanked before it is written back, so
                            // the form's bound code is emptied too.
                            doc.U_GrpCode = "";
                            ((UIUDOBean)doc).LoadToForm(sapForm);
                        }
                        catch (Exception e)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            sapForm.Freeze(false);
                        }
                    }
                }
            }
            catch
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
                    // Default height and width are read from the form's XML under the current
                    // directory. If either is 0, or reading throws, the resizer falls back to 330
                    // by 520.
                    int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520); 
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Ensures the resize event that follows loading does not reposition the rectangle.
                isFormResizedForInitialization = true;
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action resizes that are not the first one after load call Resize. The
                // flag is cleared every time, so after load the first resize is skipped and the
                // second resizes "Rect".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                isFormResizedForInitialization = false;
            }
            catch
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oEvnt = ((SAPbouiCOM.ChooseFromListEvent)(itemEvent.CFL_Event));
                // A null selection, such as a cancelled list, leaves the form untouched.
                if (oEvnt.SelectedObjects != null)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    form.Freeze(true);
                    try
                    {
                        if (oEvnt.ChooseFromListUID == "CFL_1")
                        {
                            IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText);
                            ((UIUDOBean)doc).LoadFromForm(form);
                            // Only the first selected row (index 0) is used: its Code goes into
                            // the document and its U_GrpName goes into the GroupName display
                            // source.
                            doc.U_GrpCode = oEvnt.SelectedObjects.GetValue("Code", 0);
                            ((UIUDOBean)doc).LoadToForm(form);
                            form.DataSources.UserDataSources.Item("GroupName").ValueEx = oEvnt.SelectedObjects.GetValue("U_GrpName", 0);
                            // Changing a field in OK mode switches the form to Update mode so the
                            // change can be saved; other modes are left as they are.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // The unbound group name is blanked whenever the form status changes; any
                    // failure, such as a missing data source, is ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception) { }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_IText are routed to this handler.
                return (itemEvent.FormTypeEx == "DORBEFEN_IText");
            }
            catch
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
    }
}
