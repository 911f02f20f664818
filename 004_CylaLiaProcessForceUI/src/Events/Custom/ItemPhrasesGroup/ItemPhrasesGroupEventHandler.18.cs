/*
 * Handles SAP Business One item events for the "DORBEFEN_ItemPhGrp" form type, which HandleEvent
 * matches exactly. On form load it builds a RectangleResizer from default dimensions read from the
 * form's XML, and later resize events resize "oprRect" through it. A "Load" user data source works
 * as a counter of matrix loads to suppress. When a listed item changes, the form's data is read
 * into a document object and written back while the form is frozen.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using SAPbouiCOM;
using System.Linq;
using System.Windows.Forms;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Set here and again after form load so that the next resize call skips resizing.
            isFormResizedForInitialization = true;
            // Starts empty, and OnValidateAfter acts only on item UIDs held in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // For example, Load "2" suppresses the next two matrix loads (2 to 1, then 1
                    // to 0), after which loads go through. A missing data source or non-numeric
                    // value is caught below and the load proceeds.
                    var Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (Load > 0)
                    {
                        // Clearing the bubble flag stops this matrix load from going ahead while
                        // the counter is positive.
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ex) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing keeps the form from redrawing during the reload, and the
                        // finally block unfreezes it even when loading fails.
                        form.Freeze(true);
                        // Created with an empty key, so only the form's current values fill it
                        // through LoadFromForm before LoadToForm writes them back.
                        var document = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)28) as IItemPhraseGroup;

                        (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Load errors go to the status bar instead of propagating, so the
                        // validation event itself completes.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    int Height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                    int Width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                    // A zero height or width from the XML falls back to 330 by 520, the same size
                    // used when reading the file throws.
                    if (Height == 0 || Width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(Height, Width);
                }
                catch (Exception)
                { rectangleResizer = new RectangleResizer(330, 520); }
                // Skips the resize that follows loading, since the form is already at its initial
                // layout.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action events resize, and only when no load or construction has just
                // set the skip flag.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "oprRect");
                }
                // Cleared on every call, including before-action ones, so the skip covers just the
                // first resize event after the flag is set.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex) { throw; }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
            }
            catch (Exception ex) { throw; }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex) { throw; }
        }
    }
}
