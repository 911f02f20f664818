/*
 * Handles events for forms of type "DORBEFEN_ResourceProp": it resizes the form from an XML
 * layout, refreshes the form after its code box is validated, opens a linked form from a word
 * matrix link, fills word codes from a choose-from-list, and cancels matrix loads while a counter
 * is positive. Each data event follows the same pattern: it creates a resource property document
 * through the factory, loads it from the current form, changes it, and writes it back. The
 * constructor builds the resizer, and later resize events reuse it.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {


        public ResourcePropertyEventHandler() : base()
        {
            // The resizer is built here so that it exists before any resize event reaches
            // OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form f;
            f = itemEvent.CurrentForm;
            // Hidden forms are not resized.
            if (f.Visible)
                formresizer.Resize(ref f);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this one form type are claimed, and all other form types return
            // false.
            if (itemEvent.FormTypeEx == "DORBEFEN_ResourceProp")
            {
                return true;
            }
            return false;
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID == "rscCodBox")
            {
                // The document is read from the form and written straight back with no change in
                // between, so the form is redrawn from the document's loaded state.
                var obj =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                ((obj as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(itemEvent.CurrentForm);
                ((obj as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(itemEvent.CurrentForm);
            }

            
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var obj = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                ((obj as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(itemEvent.CurrentForm);
                obj.Words.SetCurrentLine(itemEvent.Row - 1);
                string cl = obj.Words.U_WordCode;
                if (!String.IsNullOrEmpty(cl))
                {
                    // The linked form opens only when the row has a word code.
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", cl), API.Core.ObjectTypes.Malfunction, false);
                }
                // The default link handling is cancelled even when no form was opened.
                this.SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.CFL_Event.SelectedObjects != null)
            {
                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    var obj =
                        API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                            API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                    ((obj as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(itemEvent.CurrentForm);

                    for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                    {
                        string row;
                        row = cfl.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0)
                        {
                            obj.Words.SetCurrentLine(cfl.Row - 1 + i);
                        }
                        else
                        {
                            obj.Words.Add();
                        }
                        
                        obj.Words.U_WordCode = row;
                        // A form in OK mode is moved to update mode, and other modes are left as
                        // they are.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    
                    ((obj as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(itemEvent.CurrentForm);
                }
            }
        }
            public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form f;
            f = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source acts as a countdown: while it is positive, each load
                // is cancelled and the counter drops by one, so a value of 2 skips two loads. A
                // missing or non-numeric value throws, the exception is swallowed, and the load
                // goes ahead.
                int fillRows = Convert.ToInt32(f.DataSources.UserDataSources.Item("Load").Value);
                if (fillRows > 0)
                {
                    this.SetBubbleEvent(false);
                    f.DataSources.UserDataSources.Item("Load").Value = "" + (fillRows - 1);
                }
            }
            catch (Exception)
            { }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is relative to the process's current directory.
            formresizer =
                new FormResizeInfo(Environment.CurrentDirectory +
                                   "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
