/*
 * Handles SAP Business One UI events for forms whose type is "DORBEFEN_IText", and HandleEvent
 * admits only that form type. Each handler that edits data does a round trip through an IItemText
 * document object from UdoFactoryClass: LoadFromForm reads the form, a field may be changed, and
 * LoadToForm writes it back while the form is frozen. The group code can be set from
 * choose-from-list "CFL_1" or cleared by emptying "grpCodCmb", and "grpCodLnk" opens that group's
 * master data form. OnFormLoadAfter must run before OnFormResizeAfter, because it builds
 * rectangleResizer and sets the flag that makes the first resize be skipped.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Bool określa, czy formatka jest formatką załadowaną po raz pierwszy (true), czy też jest formatką
        /// która została jedynie zmaksymalizowana (false), sprawdzamy to za pomocą FormResize. IsFormResized = false jest ustawiane w {OnFormResizeAfter}.
        /// </summary>
        protected bool isFormResizedForInitialization;

        /// <summary>
        /// UIDs of items whose changed value makes OnValidateAfter reload the form through the
        /// document object. The constructor creates the list empty.
        /// </summary>
        protected List<string> ItemsToValidate;

        public ItemTextEventHandler()
        {
            
            // Starts true so that the first after-resize event does not rescale the layout.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        #region ActionEvents

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // For "grpCodLnk", the group code is read from the form. An empty code stops the
                // event and opens nothing; otherwise form "DORBEFEN_40" opens for that code.
                // SetBubbleEvent(false) in both branches cancels the default handling of the
                // press.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                    // The empty key gives an unloaded document, which LoadFromForm then fills from
                    // the current form.
                    IItemText vis = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText);

                    vis.LoadFromForm(oForm);

                    if (string.IsNullOrEmpty(vis.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    FormOpener.OpenMasterDataForm("DORBEFEN_40", vis.U_GrpCode, false);
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }
        
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form comes from the event, so the countdown read is the one on the form
                // that raised the load.
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown of matrix loads to
                    // suppress. For example, with "2" the first load is cancelled and the value
                    // becomes "1", the second is cancelled and it becomes "0", and the third goes
                    // ahead. A missing data source or a non-numeric value is swallowed, so the
                    // load proceeds.
                    int load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {

                }
            }
            catch 
            {
                throw;
            }
 
        }
        
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SwitchPanel has an empty body, so an item press has no further effect here.
                SwitchPanel(ref itemEvent);
            }
            catch
            {
                throw;
            }
        }
        
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            { }
            catch
            {
                throw;
            }
        }
        
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A reload runs only when the value really changed and its UID is listed. The
                // values LoadFromForm reads are written straight back by LoadToForm.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws during the round trip, and finally unfreezes even
                        // when loading throws. Errors are shown on the status bar rather than
                        // rethrown.
                        oForm.Freeze(true);

                        IItemText vis = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                        vis.LoadFromForm(oForm);
                        vis.LoadToForm(oForm);
                    }
                    catch (System.Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
                //Group code
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    // The item is read as an EditText. Only an emptied value is handled: the
                    // displayed group name is cleared, and U_GrpCode is blanked in the document
                    // and written back to the form.
                    if (String.IsNullOrEmpty(((SAPbouiCOM.EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            oForm.Freeze(true);

                            IItemText vis = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                            vis.LoadFromForm(oForm);
                            vis.U_GrpCode = "";
                            vis.LoadToForm(oForm);
                        }
                        catch (System.Exception ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }
                    
                }
            }
            catch
            {
                throw;
            }
        }
        
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Initialize rectangleResizer
                try
                {
                    // Docs:
                    //  Zwraca rozmiar formularza zapisany w pliku
                    //  w przypadku błędu zwraca 0
                    //  id		- id obiektu
                    //  prefix	- początek komponentu

                    int height = RectangleResizer.GetDefaultHeight(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    // Per the comment above, a read failure returns 0. The height and width
                    // therefore come from the form definition file, and if either is 0 or the read
                    // throws, the fallback is 330 high by 520 wide.
                    int width = RectangleResizer.GetDefaultWidth(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Set again on every load, so the resize that follows a load is skipped.
                isFormResizedForInitialization = true;
            }
            catch
            {
                throw;
            }
        }
        
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the after-phase of a resize, excluding the first one following construction
                // or load, rescales the "Rect" item. Example: a load sets the flag to true, the
                // next resize is skipped and clears it, and a later maximise calls Resize.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(oForm, new string[] { "Rect" });
                }

                // Cleared on every pass, whatever the branch, so each later resize is handled.
                isFormResizedForInitialization = false;
            }
            catch
            {
                throw;
            }
        }
        
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // A null selection, as when the list is closed without choosing, leaves the form
                // untouched.
                if (oCFLEvento.SelectedObjects == null)
                    return;

                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                oForm.Freeze(true);
                try
                {
                    // Only "CFL_1" is handled. Any other choose-from-list UID just freezes and
                    // unfreezes the form.
                    switch (oCFLEvento.ChooseFromListUID)
                    {
                        case "CFL_1":
                            IItemText vis = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText);
                            vis.LoadFromForm(oForm);
                            // Row 0 of the selection supplies "Code", which is written into the
                            // document and back to the form.
                            vis.U_GrpCode = oCFLEvento.SelectedObjects.GetValue("Code", 0);
                            vis.LoadToForm(oForm);
                            //displayed only
                            oForm.DataSources.UserDataSources.Item("GroupName").ValueEx = oCFLEvento.SelectedObjects.GetValue("U_GrpName", 0);


                            //ustaw state na item edit
                            if (oForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                    }
                }
                finally
                {
                    oForm.Freeze(false);
                }

            }
            catch
            {
                throw;
            }
        }
        
        private void SwitchPanel(ref PItemEvent itemEvent)
        { }

        #endregion

        #region Others
        
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                //Clear Group Name
                try
                {
                    // The displayed group name is cleared whenever the form status changes, since
                    // it is not kept with the document. Errors, such as a missing data source, are
                    // ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch
                {

                }

            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only the form type decides whether this handler takes an item event.
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            { }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Built in OnFormLoadAfter from the stored default size, then used by OnFormResizeAfter to
        /// scale the "Rect" item.
        /// </summary>
        private CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer rectangleResizer;
    }
}
