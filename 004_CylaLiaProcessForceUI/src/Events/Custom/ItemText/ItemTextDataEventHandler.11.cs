/*
 * Handles SAP Business One form data events for the DORBEFEN_IText form type by routing add,
 * update, delete and load through an item text document from the UDO factory. The "before"
 * handlers read the active form into a new document and let it check or adjust the form. They
 * report the result through SetBubbleEvent, where false cancels the client's action. The "after"
 * handlers reset or refresh form fields once the client has finished. Forms are frozen while work
 * runs and unfrozen in finally blocks, and nothing is stored on the class between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Objects.ItemText;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Objects;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public ItemTextDataEventHandler()
        {
        }

        #region Add

        /// <summary>
        /// Fills a new document from the active form, then asks it to prepare the form for adding,
        /// and lets the add proceed only if both steps succeed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = null;
            try
            {
                frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);

                    IItemText document = (IItemText)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoiProcessForce_ItemText);
                    (document as UIUDOBean).LoadFromForm(frm);
                    // A false result cancels the add and shows the document's ErrorDescription as
                    // the reason.
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(frm))
                    {
                        this.SetBubbleEvent(false, document.ErrorDescription);
                        return;
                    }

                    this.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception from freezing, loading or validating cancels the add with the
                    // exception text instead of escaping to the caller.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs only once the form was found, so frm is never null here and the form is
                    // unfrozen on every path out of the inner try.
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only a failure to get the active form reaches here, and the rethrow keeps its
                // original stack trace.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm;
                frm = ConnectionHolder.Application.Forms.ActiveForm;
                // Empties the GroupName user data source on the active form once the add has
                // completed.
                frm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Follows the same steps as the add check, but calls LoadToFormBeforeUpdate, so a false
        /// result or an exception cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = null;
            try
            {
                frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);

                    IItemText document = (IItemText)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoiProcessForce_ItemText);
                    (document as UIUDOBean).LoadFromForm(frm);
                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(frm))
                    {
                        this.SetBubbleEvent(false, document.ErrorDescription);
                        return;
                    }

                    this.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm;
            IItemText document;
            try
            {
                // Looks the form up by the FormUID carried in the event rather than taking
                // whichever form is active.
                frm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    frm.Freeze(true);

                    document = (IItemText)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoiProcessForce_ItemText);

                    (document as UIUDOBean).LoadToForm(frm);
                    // Item throws when the form has no Load data source, so the catch creates it
                    // as a short number of size 5 and then sets the same value.
                    try
                    {
                        frm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch 
                    {
                        frm.DataSources.UserDataSources.Add("Load",BoDataType.dt_SHORT_NUMBER,5);
                        frm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // This method has no catch of its own, so exceptions reach the caller after
                    // the form is unfrozen.
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Delete

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm;
            IItemText document;
            try
            {
                frm = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is built before the freeze, so a factory failure skips the inner
                // finally and goes straight to the rethrow.
                document = (IItemText)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoiProcessForce_ItemText);

                try
                {
                    frm.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(frm);

                    // When deletion is refused, a status bar message is shown by its key and the
                    // delete is cancelled; when it is allowed, SetBubbleEvent is not called at
                    // all.
                    if (!document.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        this.SetBubbleEvent(false, document.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Load

        /// <summary>
        /// Copies the loaded form into a document and writes the document straight back, so the
        /// fields set by LoadToForm are applied to the record just shown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm;
            IItemText document;

            try
            {
                frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);

                    document = (IItemText)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoiProcessForce_ItemText);
                    (document as UIUDOBean).LoadFromForm(frm);
                    (document as UIUDOBean).LoadToForm(frm);

                }
                catch (Exception ex)
                {
                    // An error here is handed to SetBubbleEvent with its message instead of being
                    // rethrown.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Load

        #region Custom

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_IText are handled, and events from any other form type pass
            // through this class untouched.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }

        #endregion
    }
}
