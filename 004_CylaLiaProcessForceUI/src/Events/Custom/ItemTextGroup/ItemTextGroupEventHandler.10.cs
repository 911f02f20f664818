/*
 * Handles SAP Business One UI item events for forms whose FormTypeEx is "DORBEFEN_ItemTxtGrp". On
 * form load it builds a RectangleResizer from default dimensions read from the form's XML
 * definition, and a flag makes it skip the next resize event. Before a matrix loads, a positive
 * "Load" user data source counter cancels that load and is decremented. After a listed item
 * changes and validates, the form is read into an item text group document and written back.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Set so the resize event that follows creation is not passed to the resizer.
            isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter reprocesses nothing until item UIDs are added.
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form objForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // With "Load" at "2", the next two matrix loads are cancelled (2→1→0) and the
                    // third proceeds. A missing or non-numeric value throws, and the inner catch
                    // lets the load go ahead.
                    if (Convert.ToInt32(objForm.DataSources.UserDataSources.Item("Load").Value) > 0)
                    {
                        base.SetBubbleEvent(false);
                        objForm.DataSources.UserDataSources.Item("Load").Value = (Convert.ToInt32(objForm.DataSources.UserDataSources.Item("Load").Value) - 1).ToString();
                    }
                }
                catch { }
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                this.SwitchPanel(ref itemEvent);
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form objForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing avoids redrawing during the read and write, and the finally
                        // block unfreezes even after an error.
                        objForm.Freeze(true);

                        // A new item text group document is loaded from the form and written back
                        // to it, so values the document derives are shown.
                        IItemTextGroup obj = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemTextGroup) as IItemTextGroup;

                        (obj as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(objForm);
                        (obj as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(objForm);

                    }
                    catch (Exception ex)
                    {
                        // Errors go to the status bar and are not rethrown, so validation is not
                        // aborted.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        objForm.Freeze(false);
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
                    // The path is relative to the process's current directory, and both lookups
                    // use the same file and UID prefix.
                    int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");

                    // A zero dimension counts as missing, so a fallback of height 330 and width
                    // 520 is used, as it also is when reading fails.
                    if (height == 0 || width == 0)
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception ex)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }

                // Re-armed so the resize raised by opening the form keeps its layout.
                isFormResizedForInitialization = true;

            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!itemEvent.BeforeAction)
                {
                    if (!isFormResizedForInitialization)
                    {
                        SAPbouiCOM.Form objForm = itemEvent.CurrentForm;
                        rectangleResizer.Resize(objForm);
                    }
                }
                // Cleared on every resize event, including before-action ones, so only one event
                // is skipped. If the before-action event comes first, it clears the flag and the
                // after-action event resizes.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of this type are routed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
