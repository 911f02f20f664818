/*
 * Reacts to SAP Business One data events on the form type named in the attribute by building an
 * item ingredient data document from the form and letting it check, reject or refill the form's
 * values. Before add, update and delete, a new document is loaded from the form, and if its check
 * fails, its error goes to the status bar and the event is cancelled. Update is split across two
 * calls that share tempForm and tempUdo: the before handler freezes the form and stores both, and
 * the after handler writes the stored document back into that form and unfreezes it. A "Load" user
 * data source is set to "0" before each load and to "6" after each update. After add or delete,
 * the ItmNme and ItmUom user data sources are emptied.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using System;
using System.Runtime.InteropServices;

using CTCore=CylaLia.Core;
using SBO=SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public ItemIngredientDataDataEventHandler() : base() { }

        #endregion

        #region Overrides

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SBO.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from repainting while the document reads and writes it,
                // and the finally block unfreezes it on every path.
                form.Freeze(true);

                // The empty string and the object type give a new, empty document, and
                // LoadFromForm then copies the form's current values into it, so the check below
                // sees what the user entered.
                IItemIngredientData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemIngredientData) as IItemIngredientData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the document rejects the add, and
                // ErrorDescription then holds the reason shown to the user.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // A false bubble flag cancels the add in SAP Business One, so nothing is
                    // written.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Any exception also cancels the add, after the message is shown and logged
                // through ExceptionHandler.
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are fields, not locals, because OnFormDataUpdateAfter
                // reuses both.
                tempForm = businessObjectInfo.CurrentForm;
                // On success the form stays frozen when this method returns, and
                // OnFormDataUpdateAfter unfreezes it. Only the rejection and exception paths
                // unfreeze it here.
                tempForm.Freeze(true);

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemIngredientData) as IItemIngredientData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds "Load" in case the form lacks it. When it already exists, Add throws and
                // the empty catch ignores that.
                tempForm.DataSources.UserDataSources.Add("Load", SBO.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception) { }
            // Writes the document captured before the update back into the form, then ends the
            // freeze begun in OnFormDataUpdateBefore.
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets "Load" to "6". OnFormDataLoadBefore sets it back to "0" on the next load,
                // and any failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SBO.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IItemIngredientData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemIngredientData) as IItemIngredientData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // Unlike add and update, delete is checked with CanDelete on the document built
                // from the form. False cancels the delete and shows ErrorDescription.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SBO.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // The document is read from the just-loaded form and written straight back, so the
                // form shows the values as the document holds them after LoadFromForm.
                IItemIngredientData tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemIngredientData) as IItemIngredientData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                // Certificates are cleared through ItemIngredientDataFormHelper after each load.
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);

                // A read-only form stays in view mode. Any other mode becomes OK mode, so the
                // refill just done does not leave the form marked as changed.
                if (form.Mode != SBO.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SBO.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Unlike the before handlers, no bubble flag is set here. The error is only shown
                // and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_ItmIgdData" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SBO.Form form;

            try
            {
                // The form is looked up by FormUID through the application rather than taken from
                // CurrentForm.
                form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                // Setting "Load" throws if the source does not exist yet. The catch then adds it
                // as a short number of size 5 and sets it to "0".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SBO.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception ex)
            {
                // Any lookup error goes to the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The base handler runs first, then the ItmNme and ItmUom sources are emptied.
                base.OnFormDataAddAfter(ref businessObjectInfo);

                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataDeleteAfter(ref businessObjectInfo);

                ClearUserDataSources(businessObjectInfo);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Empties the ItmNme and ItmUom user data sources of the event's form. COM references are
        /// released innermost first, any error such as a missing source is swallowed, and the form
        /// is unfrozen in finally.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            SBO.Form _Form = businessObjectInfo.CurrentForm;
            try
            {
                _Form.Freeze(true);

                SBO.DataSource _DataSource = _Form.DataSources;
                SBO.UserDataSources _UserDataSources = _DataSource.UserDataSources;

                SBO.UserDataSource _NumberUserDataSource = _UserDataSources.Item("ItmNme");
                SBO.UserDataSource _RootUserDataSource = _UserDataSources.Item("ItmUom");

                _NumberUserDataSource.ValueEx = "";
                _RootUserDataSource.ValueEx = "";

                Marshal.ReleaseComObject(_RootUserDataSource);
                Marshal.ReleaseComObject(_NumberUserDataSource);
                Marshal.ReleaseComObject(_UserDataSources);
                Marshal.ReleaseComObject(_DataSource);
            }
            catch { }
            finally
            {
                _Form.Freeze(false);
            }
        }

        #endregion
    }
}
