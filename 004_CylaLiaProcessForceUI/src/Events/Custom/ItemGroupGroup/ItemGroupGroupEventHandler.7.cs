/*
 * Handles SAP Business One item events for forms whose FormTypeEx is DORBEFEN_ItemGrpGrp, which
 * HandleEvent uses to select them. A "Load" user data source acts as a countdown that cancels
 * matrix loads while it is above zero. A validated item that is in ItemsToValidate causes the form
 * to be round-tripped through an item group group document. After the form loads, a resizer is
 * built from the default size in the form XML, and later resizes rescale the "Rect" item. The
 * shared isFormResizedForInitialization flag makes the first resize after construction or form
 * load do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using System.Windows.Forms;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Core.Factory;
    using Form = SAPbouiCOM.Form;
    using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.UI.Events.Custom.Resource;


    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler() : base()
        {
            // Starts true so the resize event that comes with opening the form does not rescale
            // anything.
            isFormResizedForInitialization = true;
            // Starts empty, and OnValidateAfter only acts on item IDs that are in this list.
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    // A missing or non-numeric value throws, and the empty catch swallows it, so
                    // the load goes ahead. For example, a value of "2" cancels this load and
                    // stores "1".
                    var load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        // Cancels this matrix load, and the counter is then decremented, so a
                        // value of N suppresses the next N loads.
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                        return;
                    }
                }
                catch
                { }

            }
            catch (Exception ex)
            {
                throw;
            }
            return;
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
            return;
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged
                    && this.ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form oForm = itemEvent.CurrentForm;
                    try
                    {

                        // Freezing stops redraws while data is copied, and the finally block
                        // unfreezes the form even if loading fails.
                        oForm.Freeze(true);
                        // Builds a new item group group document, reads the form's current values
                        // into it, and writes them back to the same form.
                        IItemGroupGroup oDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itgItemGroupGroup) as IItemGroupGroup;
                        (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                        (oDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception ex)
                    {
                        // Errors are reported on the status bar and not rethrown, so validation
                        // continues.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oForm.Freeze(false);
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
                    // Reads the default height and width from the form XML under the current
                    // directory. A zero for either value, or any exception, falls back to 330 by
                    // 520.
                    int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Sets the flag again so that the next resize event, the one that comes with this
                // load, is skipped.
                isFormResizedForInitialization = true;

            }
            catch (Exception ex)
            {
                throw;
            }
            return;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                //we don't want to resize on startup
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form oForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(oForm, new string[] { "Rect" });
                }
                // Clears the flag on every resize event, so only the first event after
                // initialization is skipped.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
            return;
        }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
            return;
        }
        void SwitchPanel(ref PItemEvent itemEvent)        {        }

        /// <summary>
        /// Restricts this handler to forms of type DORBEFEN_ItemGrpGrp, matching the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return (itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
            return;
        }


    }
}
