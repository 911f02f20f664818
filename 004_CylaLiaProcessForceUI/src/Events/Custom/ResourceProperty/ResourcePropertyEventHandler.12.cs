/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ResourceProp". HandleEvent
 * filters out every other form. Most handlers build an empty resource property document from the
 * UDO factory, fill it from the form with LoadFromForm, change it, and write it back with
 * LoadToForm, so the form itself holds all state between events. The constructor loads a resize
 * layout that OnFormResizeAfter later applies.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler()
        {
            // formresizer must exist before any resize event reaches OnFormResizeAfter.
            InitializeFormResizeInfo();
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Resize the form only if it's in visible state
            if (form.Visible) formresizer.Resize(ref form);
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rscCodBox")
            {
                // After the code box is validated, the form is read into a fresh document and
                // written straight back, so the form shows the document's view of its fields.
                IResourceProperty rsc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (rsc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (rsc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                IResourceProperty rsc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (rsc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                rsc.Words.SetCurrentLine(itemEvent.Row - 1);
                String wrdCod = rsc.Words.U_WordCode;
                if (!String.IsNullOrEmpty(wrdCod))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", wrdCod), ObjectTypes.Word, false);
                }
                // The default link action is cancelled for this column even when the word code is
                // empty, in which case nothing opens.
                SetBubbleEvent(false);
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Nothing is done when the list returns no selection.
            if (itemEvent.CFL_Event.SelectedObjects == null)
            {
                return;
            }
            ChooseFromListEvent cfl = itemEvent.CFL_Event;

            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                IResourceProperty rsc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (rsc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                {
                    String WordCode = cfl.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                    {
                        rsc.Words.SetCurrentLine(cfl.Row - 1 + i);
                    }
                    else
                    {
                        rsc.Words.Add();
                    }

                    rsc.Words.U_WordCode = WordCode;

                    // Switching from OK mode to update mode marks the form as changed so the new
                    // words can be saved.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }

                (rsc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }

        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // "Load" works as a countdown. While it is positive, each matrix load is cancelled
                // and the value goes down by one, so a value of 2 suppresses the next two loads. A
                // missing or non-numeric value throws, the exception is swallowed, and the load
                // goes ahead.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (--load).ToString();

                }
            }
            catch (Exception )
            {
            }
            
           
        }
        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current directory, not from the
            // assembly's location.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
