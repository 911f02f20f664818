/*
 * Handles SAP Business One item events for the item phrases group form, selected in HandleEvent by
 * its form type. Form load sets up a rectangle resizer from the form XML's default size, and the
 * next resize event is skipped by a shared flag. Matrix loads can be suppressed by a counter in
 * the form's "Load" data source. Changed validated items are round-tripped through an item phrase
 * group document.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler() : base()
        {
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // A value that is not numeric makes Convert throw, and the empty catch lets the
                // matrix load go ahead.
                int loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if(loadValue>0)
                { 
                // Each positive count cancels one matrix load and uses up one unit: with "2", the
                // next two loads are cancelled and the third proceeds.
                this.SetBubbleEvent(false);
                form.DataSources.UserDataSources.Item("Load").Value = (loadValue-1).ToString();
                }

            }
            catch { }
        }

        [Log(AttributeExclude = true)]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.SwitchPanel(ref itemEvent);

        }

        [Log(AttributeExclude = true)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed items whose IDs are in ItemsToValidate are handled, and the constructor
            // starts that list empty.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfUdoItemPhraseGroup) as IItemPhraseGroup;
                    var uiUdoBean = (document as API.Core.UIUDOBean);
                    // Reads the form into a fresh item phrase group document and writes it
                    // straight back, so the form shows the document's version of the entered data.
                    uiUdoBean.LoadFromForm(form);

                    uiUdoBean.LoadToForm(form);
                }
                catch (Exception exc)
                {
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // The finally block unfreezes the form even when loading fails and the error
                    // goes to the status bar.
                    form.Freeze(false);
                }
            }
        }

        [Log(AttributeExclude = true)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                int defWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");

                // A zero height or width from the XML, or any exception while reading it, falls
                // back to height 330 and width 520.
                if (defHeight == 0 || defWidth == 0)
                    this.rectangleResizer = new RectangleResizer(330, 520);
                else
                {
                    this.rectangleResizer = new RectangleResizer(defHeight, defWidth);
                }
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }
            // Setting the flag makes OnFormResizeAfter skip the first resize event that follows
            // the load.
            this.isFormResizedForInitialization = true;
        }

        [Log(AttributeExclude =true)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!(itemEvent.BeforeAction||this.isFormResizedForInitialization))
            {
                Form form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, new string[]{
                        "oprRect"
                    });
            }
            // The flag is cleared on every resize event, so only the first event after load or
            // construction is skipped.
            this.isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            
        }

        public override bool HandleEvent([Log(AttributeExclude = true)] ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }

        [Log(AttributeExclude =true)]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
