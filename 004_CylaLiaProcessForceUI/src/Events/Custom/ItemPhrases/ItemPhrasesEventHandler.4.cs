/*
 * Handles SAP Business One item events for forms of type DORBEFEN_OIPhra. Most handlers share one
 * round trip: they create an empty item-phrase document through the factory, load it from the
 * form, optionally change it, and write it back while the form is frozen. The
 * isFormResizedForInitialization flag links the constructor, OnFormLoadAfter and
 * OnFormResizeAfter. It makes the resize that follows creation or loading skip the rectangle
 * resizer, and later resizes use the resizer built at load time.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    class itemPhrasesEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
            : base()
        {
            // Starts armed so that the first resize event after creation is ignored.
            // OnFormResizeAfter clears the flag.
            this.isFormResizedForInitialization = true;
            // Only items in this list trigger the document reload in OnValidateAfter, and the list
            // holds just the phrase code edit box.
            this.ItemsToValidate = new List<string>()
            {
                Forms.Custom.ItemPhrases.ItemPhrasesForm.Controls.PhCodeETB
            };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reads the application's active form rather than looking up FormUID.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // The "Load" user data source works as a countdown. While it is above zero,
                    // each matrix load is cancelled and the value is decremented, so a value of 2
                    // suppresses the next two loads. A missing source or a non-numeric value is
                    // swallowed and the load proceeds.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }

                }
                catch { }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the group-code link button is handled here, and every other press bubbles
                // normally.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    // The document is filled from the current form only to read its group code.
                    var iql = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                                                              ProcessForce.API.Core.ObjectTypes.OITM_ITEMPHRASES) as API.Documents.ItemPhrase.IItemPhrase;

                    (iql as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    string value = iql.U_GrpCode;

                    // Activating this menu opens another form, which becomes the active form. That
                    // form is switched to find mode, given the group code in oprCodBox, and its
                    // item "1" is clicked to run the search.
                    CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                    var oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                    oForm.Mode = BoFormMode.fm_FIND_MODE;
                    (oForm.Items.Item("oprCodBox").Specific as EditText).Value = value;
                    oForm.Items.Item("1").Click();


                    // Cancels bubbling so the default link behaviour does not also run.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only when the value really changed and the item is listed in
                // ItemsToValidate, so leaving the field unchanged does not reload the form.
                if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    try
                    {
                        form.Freeze(true);
                        // Reads the form into a fresh document and writes it straight back, so the
                        // form shows the values the document holds after loading.
                        var iql = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                                                                  ProcessForce.API.Core.ObjectTypes.OITM_ITEMPHRASES) as API.Documents.ItemPhrase.IItemPhrase;

                        (iql as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (iql as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // Errors are reported on the status bar instead of being rethrown, and the
                        // finally block always unfreezes the form.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message,
                            BoMessageTime.bmt_Short,
                                                BoStatusBarMessageType.smt_Error
                                             );
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Reads the default size for the DORBEFEN_OIPhra_ entry from the form XML
                    // under the working directory. A zero height or width, or any exception, falls
                    // back to 330 by 520.
                    int height = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    int width = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    if (height == 0 || width == 0)
                    {
                        this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    }
                    else
                        this.rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
                catch (Exception e)
                {
                    this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                // Re-arms the flag so the resize event following the load is ignored.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes the rectangle item only on after-actions that are not the skipped
                // initial one.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization) // form resize after
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, new string[] { Forms.Custom.ItemPhrases.ItemPhrasesForm.Controls.Rectangle });
                }
                // Cleared on every call, so each arming skips exactly one resize event.
                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent cflFE = (ChooseFromListEvent)itemEvent.CFL_Event;
                // A null selection means the list closed without a choice, so nothing is changed.
                if (cflFE.SelectedObjects == null)
                    return;

                if (cflFE.ChooseFromListUID == "CFL_1")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    try
                    {
                        form.Freeze(true);
                        // Takes the group code from the first selected row only, at index 0.
                        string grpCode = cflFE.SelectedObjects.GetValue("U_GrpCode", 0);
                        var iql = (API.Documents.ItemPhrase.IItemPhrase)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.OITM_ITEMPHRASES);

                        (iql as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // The form is read first so that the rest of the document matches the form
                        // before the new group code is written back.
                        iql.U_GrpCode = grpCode;
                        (iql as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Called by OnItemPressedAfter for every item press after the press is processed.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Claims only events from forms whose FormTypeEx is DORBEFEN_OIPhra, and returns false
            // for every other form type.
            return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
        }

    }
}
