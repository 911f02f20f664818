/*
 * Handles UI events of the resource property form: it keeps the layout sized, opens word code
 * master data from the words matrix, and copies choose-from-list picks into that matrix. The
 * handlers that touch data build a resource property document through the factory and load it from
 * the current form. They then edit it and, where needed, write it back, so the form holds the
 * values between events. A "Load" user data source works as a counter that makes matrix loads be
 * skipped.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.WordCode;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    [PostSharp.Patterns.Diagnostics.Log]
    partial class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler()
        {
            // The resize info must exist before any resize event arrives, since OnFormResizeAfter
            // uses it directly.
            InitializeFormResizeInfo();
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            SAPbouiCOM.Form f = itemEvent.CurrentForm;
            // Hidden forms are not resized.
            if (f.Visible)
                formresizer.Resize(ref f);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rscCodBox")
            {
                // Reading the form into the document and writing it straight back lets the
                // document re-populate the form after the resource code field is validated.
                CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty obj = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceProperty) as CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty;
                (obj as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (obj as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of this type are handled; events from any other form type get
            // false.
            bool BubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";
            return BubbleEvent;
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty obj = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceProperty) as CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty;
                (obj as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                obj.Words.SetCurrentLine(itemEvent.Row - 1);
                var wordCode = obj.Words.U_WordCode;
                if (!string.IsNullOrEmpty(wordCode))
                {
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", wordCode), ObjectTypes.WordCodeProperty, false);
                }
                // Cancels the default link action even when the row has no word code.
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Returns when the list yields no selection.
            if (itemEvent.CFL_Event.SelectedObjects == null) return;

            
            SAPbouiCOM.ChooseFromListEvent choose = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {

                CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty obj = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceProperty) as CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty;
                (obj as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                for (int i = 0; i < choose.SelectedObjects.Rows.Count; i++)
                {
                    string wordCode = choose.SelectedObjects.GetValue("U_WordCode", i);

                    if (i == 0)
                    {
                        obj.Words.SetCurrentLine(choose.Row-1+i);
                    }
                    else
                    {
                        obj.Words.Add();
                    }

                    obj.Words.U_WordCode = wordCode;
                    // Moving from OK to Update mode marks the form as changed so the new codes can
                    // be saved.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE) itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                (obj as UIUDOBean).LoadToForm(itemEvent.CurrentForm);

            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form f = itemEvent.CurrentForm;
            // If the data source is missing or its value is not an integer, the exception is
            // caught and the load goes ahead.
            try
            {
                // A positive count skips this matrix load and decrements the counter, so a value
                // of 2 suppresses the next two loads.
                int count = Convert.ToInt32(f.DataSources.UserDataSources.Item("Load").Value);
                if(count > 0)
                {
                    SetBubbleEvent(false);
                    f.DataSources.UserDataSources.Item("Load").Value = (count-1).ToString();
                }

            }
            catch(Exception) { }
        }
    }
}
