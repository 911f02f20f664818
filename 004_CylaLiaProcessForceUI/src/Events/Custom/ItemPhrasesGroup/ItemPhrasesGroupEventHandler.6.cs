/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ItemPhGrp. On load, it sizes a
 * resizer from the form's XML definition. The shared flag isFormResizedForInitialization then
 * makes the first resize after construction or load skip resizing. A "Load" counter in the form's
 * user data sources cancels matrix loads while positive, and validated items are round-tripped
 * through an item phrase group document.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    [Log()]
    internal class ItemPhrasesGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
            : base()
        {
            isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<String>();
        }

        #region Custom Item Event Code
        /// <summary>
        /// While "Load" is positive each matrix load is cancelled and the value decremented, so 2
        /// blocks two loads (2 to 1, 1 to 0) and lets the third through; a missing or non-numeric
        /// value is swallowed and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            try
            {
                Int32 load = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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
            // Only changed items listed in ItemsToValidate qualify; a fresh document reads the
            // frozen form's values and writes them back, so whatever it derives shows on the form.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form grDataForm = itemEvent.CurrentForm;
                try
                {
                    grDataForm.Freeze(true);
                    IItemPhraseGroup tempGr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                    (tempGr as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(grDataForm);
                    (tempGr as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(grDataForm);
                }
                catch (Exception exc)
                {
                    // Failures go to the status bar instead of propagating, and finally still
                    // unfreezes the form.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    grDataForm.Freeze(false);
                }
            }

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // If either dimension read from the form XML under the working directory is 0, or
                // reading throws, the resizer uses 330 by 520.
                int height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                int width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                if (height == 0 || width == 0)
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                else
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(height, width);

            }
            catch (Exception)
            {
                rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
            }
            // Makes the resize that follows loading skip the rectangle.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on every call, so only the first resize after construction or
            // load is skipped; later after-action resizes stretch "oprRect".
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new String[] { "oprRect" });
            }
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // True only for this form type; events from other forms are not handled here.
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion
    }
}
