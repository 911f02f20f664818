/*
 * Handles SAP Business One item events for forms whose type is "DORBEFEN_ResourceProp", editing a
 * resource property document and its list of word codes. HandleEvent picks out those events. The
 * constructor loads the layout XML into the formresizer field, and OnFormResizeAfter later uses
 * it. The validate, link-press and choose-from-list handlers each create a new resource property
 * document, fill it from the current form, change it or read from it, and in most cases write it
 * back to the form. OnMatrixLoadBefore uses a "Load" user data source as a countdown that
 * suppresses matrix loads.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ResourceProperty;
    using CylaLia.ProcessForce.API.Tools.ItemUtils;
    using CylaLia.ProcessForce.API.UI;
    using SAPbouiCOM;
    using System;
    using System.Data;

    [EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        #region Constructors
        public ResourcePropertyEventHandler()
        {
            // The resizer is built once, at construction, so that resize events can use it; a
            // failure while reading the XML propagates out of the constructor.
            InitializeFormResizeInfo();
        }

        #endregion Constructors

        #region Methods
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form mainForm = itemEvent.CurrentForm;

                // Hidden forms are not resized.
                if (mainForm.Visible == true)
                {
                    formresizer.Resize(ref mainForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The comparison is ordinal and case-sensitive, so events from any other form type
                // are not handled here.
                return itemEvent.FormTypeEx=="DORBEFEN_ResourceProp" ;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID=="rscCodBox")
                {
                    // The document is read from the form and written straight back, so after the
                    // resource code is validated the form shows the document's state.
                    IResourceProperty rP = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                    (rP as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    (rP as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" &&
                   itemEvent.ColUID == "wrdCodCol")
                {
                    IResourceProperty rP = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                    (rP as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    // Event rows are 1-based and document lines are 0-based, so clicking row 3
                    // selects line index 2.
                    rP.Words.SetCurrentLine(itemEvent.Row - 1);

                    string wordCode = rP.Words.U_WordCode;
                    // A blank word code opens no form, but the default link action is still
                    // cancelled below.
                    if (!string.IsNullOrEmpty(wordCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", wordCode), API.Core.ObjectTypes.PF_WordCategories, false);
                    }

                    // This cancels the default link behaviour for this column even when no form
                    // was opened.
                    SetBubbleEvent(false);
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SelectedObjects is null when the list closes without a selection.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                ChooseFromListEvent cFL_Event = itemEvent.CFL_Event;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    IResourceProperty rP = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                    (rP as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    for (int i = 0; i < cFL_Event.SelectedObjects.Rows.Count; i++)
                    {
                       string UC = (string)cFL_Event.SelectedObjects.GetValue("U_WordCode", i);
                        // If three codes are chosen from row 2, the first overwrites line index 1,
                        // and each later code calls Words.Add before it is assigned.
                        if (i == 0)
                        {
                            rP.Words.SetCurrentLine((cFL_Event.Row - 1) + i);
                        }
                        else
                        {
                            rP.Words.Add();
                        }
                        rP.Words.U_WordCode = UC;
                        // Only OK mode is switched to update mode, which flags the form as
                        // changed; add and find modes are left as they are.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE) itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    (rP as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Any failure here is swallowed, such as a missing "Load" source or non-numeric
                // text, and the matrix then loads normally.
                try
                {
                    int loadInt = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    // With a counter of 2, the next two loads are cancelled and the third goes
                    // ahead.
                    if (loadInt > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadInt - 1).ToString();
                    }

                }
                catch (Exception) { }


            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is resolved from the process's current working directory, not from the
                // assembly's location.
                string formXmlPath = Environment.CurrentDirectory + @"\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml";
                formresizer = new FormResizeInfo(formXmlPath);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Methods
    }
}
