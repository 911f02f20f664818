/*
 * Handles item events for forms of type "DORBEFEN_ItemClasGrp" by overriding ApplicationItemEvent
 * callbacks. A numeric "Load" user data source on the form counts matrix loads to cancel.
 * Validating a listed, changed item rebuilds the form through an item classification group
 * document. Form load builds a RectangleResizer from the form's XML layout, and later resize
 * events use it. The isFormResizedForInitialization flag makes the first resize after construction
 * or load skip resizing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using Application = System.Windows.Forms.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    [LogAspect]
    class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
            : base()
        {
            // Starting true makes the first resize event skip resizing, even if it arrives before
            // OnFormLoadAfter runs.
            isFormResizedForInitialization = true;

            ItemsToValidate = new List<string>();
        }


        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            int no = 0;
            Form currentForm = itemEvent.CurrentForm;
            try
            {
                // While the counter is positive, each matrix load is cancelled and the counter
                // drops by one, so "2" cancels the next two loads. A missing data source or a
                // non-numeric value lands in the empty catch and leaves the load alone.
                no = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                if (no > 0)
                {
                    SetBubbleEvent(false);
                    currentForm.DataSources.UserDataSources.Item("Load").Value = (no - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }



        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only items listed in ItemsToValidate trigger the reload, and the constructor starts
            // that list empty.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form currentForm = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen while the document reads its values from the form and
                    // writes them back, and the finally block unfreezes it even after an error.
                    currentForm.Freeze(true);
                    var instance = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    ((instance) as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    ((instance) as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                }
                catch (Exception exc)
                {
                    // Failures go to the status bar and are not rethrown.
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default size comes from the form's XML under the working directory. A zero
                // result or any exception falls back to 330 by 520.
                int width = RectangleResizer.GetDefaultHeight(
                   Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                int height = RectangleResizer.GetDefaultWidth(
                    Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                if (width == 0 || height == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(width, height);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // Resizing happens only after the action, and not on the first resize following load.
            // Clearing the flag afterwards lets later resizes apply.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form
                                        , new string[] { });
            }
            isFormResizedForInitialization = false;
        }

        void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        public override Boolean HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type "DORBEFEN_ItemClasGrp" are handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
        }


    }
}
