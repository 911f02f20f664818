/*
 * Hooks the allergen form's data and item events so that each add, update, delete and load goes
 * through an IAllergen document from UdoFactoryClass. The document reads the form with
 * LoadFromForm and writes back with LoadToForm. The before-events ask the document to validate and
 * cancel the action with SetBubbleEvent(false) and a status-bar message when it refuses or throws.
 * An update spans two events: OnFormDataUpdateBefore keeps the form and document in fields, and
 * OnFormDataUpdateAfter reuses them and then sets a "Load" user data source to 1. The item handler
 * reads that counter in OnMatrixLoadBefore to cancel one matrix load, refreshes the form after
 * listed controls validate, and sizes a resizer from the form XML.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    internal partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler()
        {
        }

        /// <summary>
        /// Before an add, the document is filled from the form and LoadToFormBeforeAdd both
        /// prepares and checks it; a false result or any exception stops the add, and the finally
        /// block always unfreezes the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // If the factory returns something that is not an IAllergen, the "as" cast gives
                // null, and the next call throws into the catch block, which also cancels the add.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Allergen) as IAllergen;
                udo.LoadFromForm(form);
                if (!udo.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields because OnFormDataUpdateAfter has no
                // other way to reach the same document once the update has been saved.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Allergen) as IAllergen;
                tempUdo.LoadFromForm(tempForm);
                // A false result shows the document's ErrorDescription and cancels the update
                // before it is written.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having run first on this instance, since it uses
        /// tempForm and tempUdo from that call.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when "Load" already exists; the empty catch lets later updates reuse
                // the source created by the first one.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                // Writes the stored document back into the form; Freeze(false) is called in both
                // the success path and the catch, because there is no finally block.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception Ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            try
            {
                // A value of 1 makes AllergenEventHandler.OnMatrixLoadBefore cancel exactly one
                // later matrix load and count the value back down to 0.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Allergen) as IAllergen;
                udo.LoadFromForm(form);
                // CanDelete decides whether the record may be removed; a false result cancels the
                // delete and shows the document's ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record is read, it is round-tripped through the document so values set by
        /// LoadToForm appear on the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Allergen) as IAllergen;
                udo.LoadFromForm(form);
                udo.LoadToForm(form);

                // Puts the form back into OK mode, so the freshly loaded record is not left marked
                // as changed, but leaves a view-mode form read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception Ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Allergen" reach these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }

        /// <summary>
        /// Shared between the two update events; the document built by the latest
        /// OnFormDataUpdateBefore is the one reloaded afterwards.
        /// </summary>
        private CylaLia.ProcessForce.API.Documents.Ingredients.IAllergen tempUdo;

        private SAPbouiCOM.Form tempForm;
    }

    [EnableEvent("DORBEFEN_Allergen")]
    internal partial class AllergenEventHandler : ApplicationItemEvent
    {
        // Set when the form loads from the size its XML gives (or a fixed fallback).
        private RectangleResizer resizer;

        /// <summary>
        /// isInitResizing starts true, and validatingControls starts empty, so no validation
        /// triggers a refresh until item UIDs are added to it.
        /// </summary>
        public AllergenEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
        }

        /// <summary>
        /// Consumes the "Load" counter: with Load = 1, this matrix load is cancelled and Load
        /// becomes 0, so the next matrix load proceeds. If "Load" is missing or not a number, the
        /// exception is swallowed and the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                var loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadValue > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Refreshes only when the value really changed and the item's UID is listed, which
            // avoids a full form rewrite on every validate.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Allergen) as IAllergen;
                try
                {
                    form.Freeze(true);
                    udo.LoadFromForm(form);
                    // Reads the current form values into a new document and writes them straight
                    // back, so the document's LoadToForm can update other fields.
                    udo.LoadToForm(form);
                }
                catch (Exception Ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", Ex.Message);
                    ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both dimensions are read from the same form XML using the
                // "DORBEFEN_AllergenForm_" prefix.
                int height = Helpers.RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
                int width = Helpers.RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
                // A zero in either dimension falls back to the fixed size: for example, height 0
                // and width 600 still give RectangleResizer(230, 560).
                if (height == 0 || width == 0)
                    resizer = new RectangleResizer(230, 560);
                else
                    resizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                //geting eault size - using excetnion - no needs to hangle error
                resizer = new RectangleResizer(230, 560);
            }
            // Resets the flag on every form load, so resizing starts from its initial state for
            // each newly opened form.
            isInitResizing = true;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
