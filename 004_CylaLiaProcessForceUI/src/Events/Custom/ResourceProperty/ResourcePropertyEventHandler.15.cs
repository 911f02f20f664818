/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ResourceProp". The validate and
 * choose-from-list handlers create a resource property document through the UDO factory, fill it
 * from the current form with LoadFromForm, change it, and write it back with LoadToForm, so the
 * form holds the state between events. The link handler only reads from the form. A layout file
 * read in the constructor drives resizing, and a "Load" user data source counts matrix loads to
 * suppress.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler()
        {
            // The resizer is built once per handler instance, so the layout file must exist when
            // the handler is created.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Hidden forms are not resized.
                if (form.Visible)
                    formresizer.Resize(ref form);
            }
            catch
            { throw; }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for the resource property form type.
                return (itemEvent.FormTypeEx == "DORBEFEN_ResourceProp");
            }
            catch
            { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the resource code box starts the round trip: the form is read into a fresh
                // document, and that document is written back to the same form.
                if (itemEvent.ItemUID == "rscCodBox")
                {
                    IResourceProperty document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcePropertyType) as IResourceProperty;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);

                }
            }
            catch
            { throw; }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    IResourceProperty document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcePropertyType) as IResourceProperty;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    document.Words.SetCurrentLine(itemEvent.Row - 1);
                    string code = document.Words.U_WordCode;

                    if (String.IsNullOrEmpty(code) == false)
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", code), API.Core.ObjectTypes.WordCodeType, false);
                    // The event is cancelled whenever this column's link is pressed, even when the
                    // code is empty and no form opens.
                    SetBubbleEvent(false);
                }

            }
            catch
            { throw; }
        }


        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // When a list closes with no selection, SelectedObjects is null and the form is
                // left unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    IResourceProperty document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcePropertyType) as IResourceProperty;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    for (int j = 0; j < chooseFromListEvent.SelectedObjects.Rows.Count; j++)
                    {
                        String code = chooseFromListEvent.SelectedObjects.GetValue("U_WordCode", j);

                        if (j == 0)
                            document.Words.SetCurrentLine(chooseFromListEvent.Row - 1 + j);
                        else
                            document.Words.Add();
                        document.Words.U_WordCode = code;

                        // Any change moves a form in OK mode into update mode, so the edit shows
                        // as unsaved.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch
            { throw; }

        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                SAPbouiCOM.Form formSAP = itemEvent.CurrentForm;
                try
                {
                    // "Load" holds how many upcoming matrix loads to cancel. A value of "2"
                    // cancels the next two loads, stepping down to "1" and then "0".
                    int count = Convert.ToInt32(formSAP.DataSources.UserDataSources.Item("Load").Value);
                    if (count > 0)
                    {
                        this.SetBubbleEvent(false);
                        formSAP.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                    }
                }
                catch { }
            }
            catch
            { throw; }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is relative to the process's current directory, not to the assembly's
                // location.
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml");
            }
            catch
            { throw; }
        }
    }
}
