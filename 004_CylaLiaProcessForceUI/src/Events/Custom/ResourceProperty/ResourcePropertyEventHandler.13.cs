/*
 * Handles UI events for the form type "DORBEFEN_ResourceProp": resizing, validating the resource
 * code box, opening word master data from a matrix link, adding chosen words and holding back
 * matrix loads. Most handlers follow one path: create an empty ResourceProperty document through
 * the factory, read it from the current form, change its Words child lines if needed, then write
 * it back to the form. A "Load" user data source on the form works as a counter that decides
 * whether a matrix load goes ahead.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    /// <summary>
    /// The attribute binds this handler to the form type, and HandleEvent checks the same string
    /// again.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        //contructor - register form resize configuration handler
        public ResourcePropertyEventHandler()
        {
            // The constructor builds formresizer, which OnFormResizeAfter uses later.
            InitializeFormResizeInfo();
        }

        //after resize - front resize
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form formD = itemEvent.CurrentForm;
            // Hidden forms are skipped.
            if (formD.Visible)
            {
                formresizer.Resize(ref formD);
            }
        }

        //Handle event - used to controll froms
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The result is true only when the event's form type matches exactly.
            bool BubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";
            return BubbleEvent;
        }

        //After validation of data in Form
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rscCodBox")
            {
                // Nothing is changed between reading and writing, so the form is refilled from the
                // document's own reading of it.
                var doc = (UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ResourceProperty)) as IResourceProperty;
                
                (doc as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (doc as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        //After link is pressed beEfore it is completed
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            //if user tryes to open link to master data - open it
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var doc = (UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ResourceProperty)) as IResourceProperty;

                (doc as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                ((API.Core.IUDOChildBean)doc.Words).SetCurrentLine(itemEvent.Row - 1);
                string WordCodeName = doc.Words.U_WordCode;
                // When the word code is empty, no form opens, but the default link action is still
                // stopped below.
                if (!String.IsNullOrEmpty(WordCodeName))
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", API.Tools.ItemUtils.ItemDetails.GetWordCode(String.Empty, WordCodeName), API.Core.ObjectTypes.Word, false);
                SetBubbleEvent(false);

            }

        }

        //return result of selecting from list - add selected words
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A list closed with nothing selected leaves the form unchanged.
            if (itemEvent.CFL_Event.SelectedObjects == null)
                return;
            SAPbouiCOM.ChooseFromListEvent CFLArgs = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                var doc = (UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ResourceProperty)) as IResourceProperty;

                (doc as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                for (int i = 0; i < CFLArgs.SelectedObjects.Rows.Count; i++)
                {
                    string WordCode = CFLArgs.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                        ((API.Core.IUDOChildBean)doc.Words).SetCurrentLine(CFLArgs.Row - 1 + i);// for first row we are changeing only code, for next rows we are ading new rows
                    else
                        ((API.Core.IUDOChildBean)doc.Words).Add();
                    doc.Words.U_WordCode = WordCode;

                    // Moving from OK to Update mode marks the form as changed.
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;// update datasources
                }

                (doc as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        //controll form invoking
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            //try to controll datasource load, load uds are necessery for
            //userdatasource are visible and we can count them
            var formURZ = itemEvent.CurrentForm;
            try
            {
                // While the counter is positive, each load is stopped and the counter drops by
                // one, so a value of 2 blocks two loads. If the data source is missing or its
                // value is not a number, the exception is swallowed and the load goes ahead.
                int tmp = Convert.ToInt32(formURZ.DataSources.UserDataSources.Item("Load").Value);
                if (tmp > 0)
                {
                    SetBubbleEvent(false);
                    formURZ.DataSources.UserDataSources.Item("Load").Value = (tmp - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        //form resizer
        public void InitializeFormResizeInfo()
        {
            // The layout path is relative to the process's current directory, not to the
            // assembly's location.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
        }

    }
}
