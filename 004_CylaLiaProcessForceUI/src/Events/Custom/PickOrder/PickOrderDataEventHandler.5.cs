/*
 * Handles the SAP Business One data events (add, update, delete and load) for pick order forms.
 * Before an add or update, it creates a fresh pick order document from the factory, fills it from
 * the form and runs a pre-save check. If that check fails, it cancels the event through
 * SetBubbleEvent(false). A serial or batch quantity mismatch, thrown directly or wrapped as an
 * inner exception, also opens a selector at the first matching line. The tempUdo field is shared
 * between each Before handler and its After handler, so the After step works on the object the
 * Before step stored.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Events.Handlers.PickOrder;
using CylaLia.ProcessForce.UI.Events.Interfaces;
using CylaLia.ProcessForce.UI.Events.Interfaces.Base;
using CylaLia.ProcessForce.UI.Forms.Factories;
using CylaLia.ProcessForce.UI.Forms.Items;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Interfaces.Base;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    [LogAndSuppressAll]
    partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a new pick order is saved; passing false to SetBubbleEvent stops SAP from
        /// adding the document.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while it is read and rewritten; the
                // finally block always unfreezes it, whether the code succeeds or throws.
                form.Freeze(true);
                // tempUdo is replaced on every add, so OnFormDataAddAfter later receives this same
                // object.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPickOrder) as IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add and shows an error
                // description.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
              
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                // Cancels the add, then opens the selector on the first line that
                // GetFirstLineNumManagedBy finds for the code "S".
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                // Same as the serial case, but the line lookup uses the code "B".
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception e)
            {
                // The general catch still cancels the add, and also checks InnerException so that
                // a wrapped mismatch opens the same selector as a direct one.
                SetBubbleEvent(false, e.Message);
                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    // The two checks are separate, but an inner exception has only one type, so at
                    // most one selector opens.
                    if (e.InnerException is  BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Passes ActionSuccess so the post-add step on the object stored by OnFormDataAddBefore
        /// knows whether SAP saved the document.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore for updates, with one difference: a passed check explicitly
        /// sets the bubble event to true.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
          
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPickOrder);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    // A failed LoadToFormBeforeUpdate cancels the update without a message.
                    SetBubbleEvent(false);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo,  PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo,  PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                if (e.InnerException !=null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    }
                    if (e.InnerException is  BatchNumberQuantityMissMatchException)
                    {
                        PickOrderHelper.ShowSelector(form, tempUdo,  PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
             }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After an update, refreshes the form from the document and marks the user data source
        /// "Load" with "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws while "Load" does not exist yet, so on the first update of a
                    // form the catch creates it as a short number of size 5 and then sets it.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the application's active form rather than businessObjectInfo.CurrentForm. The
            // factory call comes before the try, so an exception from it is not turned into a
            // bubble event message here.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, the delete is cancelled and the error description
                // is shown.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing needs to happen before a pick order loads.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a document loads, rebuilds it from the form and lets LoadToFormAfterLoad adjust
        /// the form. Errors here are displayed through ExceptionHandler, and the bubble event is
        /// left untouched.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Pick quantity is made read-only for every successfully loaded document.
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception e)
            {
                ExceptionHandler.DisplayException(e.Message, e, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_PickOrder are handled. Data events from any other form are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
