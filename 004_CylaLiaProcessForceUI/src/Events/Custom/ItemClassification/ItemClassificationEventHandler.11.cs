/*
 * Handles UI events for DORBEFEN_ItemClass forms and keeps an item classification record in step
 * with its form. Several handlers share one pattern: they build an empty classification document
 * from the factory, fill it from the form with LoadFromForm, change or recompute it, and write it
 * back with LoadToForm. Pressing grpCodLnk turns the group code into a table code and opens the
 * classification group form. Form load builds a rectangle resizer, and the shared
 * isFormResizedForInitialization flag makes the next resize skip it. A "Load" counter on the form
 * cancels a set number of matrix loads.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using System.Linq;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// Events reach these overrides only for forms whose FormTypeEx equals DORBEFEN_ItemClass, as
    /// checked in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationEventHandler : ApplicationItemEvent
    {
        public ItemClassificationEventHandler()
        {
            // Starting with the flag set means the first resize event this handler sees does not
            // run the resizer.
            isFormResizedForInitialization = true;
            // Only item UIDs in this list trigger the reload in OnValidateAfter, and it starts
            // empty.
            this.ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only presses on grpCodLnk are handled here; presses on other items pass through
                // untouched.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    try
                    {
                        Form oForm = itemEvent.CurrentForm;
                        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uoCustom_ItemClassification) as IItemClassification;
                        (doc as UIUDOBean).LoadFromForm(oForm);
                        // With no group code on the form nothing opens, but the finally below
                        // still sets the bubble flag to false.
                        if (!string.IsNullOrEmpty(doc.U_GrpCode))
                        {
                            string docEntry = GetGroupCode(doc.U_GrpCode);
                            if (!string.IsNullOrEmpty(docEntry))
                            {
                                // DORBEFEN_31 opens with the resolved table code as its key for
                                // the classification group object; if the lookup gives null or
                                // empty, no form opens.
                                FormOpener.OpenMasterDataForm("DORBEFEN_31", docEntry, ObjectTypes.uoCustom_ItemClassificationGroup, false);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are registered and shown to the user rather than rethrown, so
                        // handling ends in the finally.
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                     }
                    finally
                    {
                        // Runs on success and failure alike, so every press on grpCodLnk has its
                        // bubble flag set to false.
                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }
        private string GetGroupCode(string grpCode)
        {
            // Passes an empty first argument and the group code as the second; the result becomes
            // the key of the group form.
            string code = ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
            return code;
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Uses the application's active form, not itemEvent.CurrentForm.
                Form oForm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // "Load" holds a countdown as a string. For example, with "2" the next two
                    // matrix loads are cancelled as the value goes from 2 to 1 to 0, and the third
                    // load proceeds. A missing data source or a non-numeric value throws, and the
                    // empty catch swallows it, so the load proceeds.
                    int i = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (i > 0)
                    {
                        this.SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (i -1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged filters out validations where the value stayed the same, so
                // unchanged fields cause no reload.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form oForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing holds off redraw while the document is read from and written
                        // back to the form, and the finally unfreezes the form even if loading
                        // fails.
                        oForm.Freeze(true);
                        var itemclasification = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uoCustom_ItemClassification) as IItemClassification;
                        (itemclasification as UIUDOBean).LoadFromForm(oForm);
                        (itemclasification as UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception e)
                    {
                        // Failures go only to the status bar as a short error and are not
                        // rethrown.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }    
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = 0;
                int defaultWidth = 0;
                try
                {
                   // Both sizes are read from the form's XML definition under the working
                   // directory and matched by the DORBEFEN_ItemClass_ prefix.
                   defaultHeight =  RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                   defaultWidth =  RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                   // If either size is zero, or reading throws, the resizer falls back to 330 and
                   // 520, given in the same height-then-width order as the call below.
                   if (defaultHeight == 0 || defaultWidth == 0)
                      this.rectangleResizer = new RectangleResizer(330, 520);
                   else
                   {
                     this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                   }
                }
                catch (Exception)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                // Marks the next resize as the initialization one, so OnFormResizeAfter skips the
                // resizer once after loading.
                isFormResizedForInitialization = true;
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                // Only after-action resizes that follow the skipped first one are handled, and
                // only the ClassRect rectangle is adjusted.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form oForm = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(oForm,new string[] { "ClassRect"});
                }
                // The flag is cleared on every call, so one resize event is skipped after
                // construction or form load and each later one resizes.
                isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCflEvento = itemEvent.CFL_Event;
                // With no selection the form is left unchanged.
                if (oCflEvento.SelectedObjects == null)
                    return;
                string cflid = oCflEvento.ChooseFromListUID;
                // Only CFL_1 is handled, and selections from other lists are ignored here.
                if (cflid == "CFL_1")
                {
                    var oForm = itemEvent.CurrentForm;
                    IItemClassification doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uoCustom_ItemClassification);
                     (doc as UIUDOBean).LoadFromForm(oForm);
                    // Takes U_GrpCode from the first selected row only (index 0), while other
                    // fields keep the values just read from the form before the document is
                    // written back.
                    doc.U_GrpCode = oCflEvento.SelectedObjects.GetValue("U_GrpCode", 0);
                    (doc as UIUDOBean).LoadToForm(oForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
                // This handler accepts only events from forms of type DORBEFEN_ItemClass.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
        }
    }
}
