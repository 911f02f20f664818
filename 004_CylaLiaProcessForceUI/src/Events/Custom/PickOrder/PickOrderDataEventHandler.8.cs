/*
 * Validates and post-processes pick order documents around the add, update, delete and load data
 * events of the "DORBEFEN_PickOrder" form. Each "Before" handler builds a fresh pick order
 * document from the factory, fills it from the form, and refuses the event with a message when the
 * document's own checks fail. The matching "After" handler reuses that same object through the
 * shared tempUdo field, so a Before handler must run before its After counterpart. Serial and
 * batch quantity mismatches also open the selector for the first affected line.
 */
using CylaLia.ProcessForce.API;

using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    using System;

    using CylaLia.Core.UI.Events;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Connection;

    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.ProductionOrders;
    using CylaLia.Core.UI.Events.Arguments;
    using CylaLia.ProcessForce.UI.Controller;
    using CylaLia.Core.ContextFilter;
    using SAPbouiCOM;
    using CylaLia.Core.Exceptions;
    using CylaLia.ProcessForce.API.Items;
    using CylaLia.ProcessForce.Localization;
    using CylaLia.Core;
    using CylaLia.Core.Resources;
    using CylaLia.Core.Helpers;
    using CylaLia.ProcessForce.API.Documents.FloorEntries;
    using CylaLia.ProcessForce.UI.Controller.EmployeeChoiceChoose;
    using CylaLia.ProcessForce.API.Documents.EmployeeChoice;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.API.Documents.PickOrder;
    using CylaLia.ProcessForce.API.Documents.PickReceipt;
    using CylaLia.Core.DataBinding;

    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// The form stays frozen while the document is read from it and checked; the finally block
        /// unfreezes it on every path, including the early returns.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form objForm = businessObjectInfo.CurrentForm;
            try
            {
                objForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                {
                    ((UIUDOBean)tempUdo).LoadFromForm(objForm, true);
                    // A false result refuses the add, and the error text shown is read from the
                    // udo field.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(objForm))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // The helper's first line for "S" decides which line the selector opens on, so the
                // user lands where the serial quantities do not match.
                PickOrderHelper.ShowSelector(objForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(objForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                // Any other failure refuses the add. A mismatch that arrives wrapped as the inner
                // exception still opens the selector for "S" or "B", just like the direct catches
                // above.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(objForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(objForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
                return;
            }
            finally
            {
                objForm.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the tempUdo object built in OnFormDataAddBefore and passes it whether the add
        /// succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form objForm = businessObjectInfo.CurrentForm;
            try
            {
                objForm.Freeze(true);
                ((UIUDOBean)tempUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                objForm.Freeze(false);
            }
        }

        /// <summary>
        /// Same flow as the add check, but failure refuses the update with no message, and success
        /// sets the bubble event to true explicitly.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form objForm = businessObjectInfo.CurrentForm;
            try
            {
                objForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                {
                    ((UIUDOBean)tempUdo).LoadFromForm(objForm, true);
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(objForm))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                // The handling here matches the add handler: refuse, then open the selector for
                // "S" or "B" on the first affected line.
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(objForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickOrderHelper.ShowSelector(objForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(objForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(objForm, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
                return;
            }
            finally
            {
                objForm.Freeze(false);
            }
        }

        /// <summary>
        /// Finishes the update on the object from OnFormDataUpdateBefore, then writes its values
        /// back to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form objForm = businessObjectInfo.CurrentForm;
            try
            {
                objForm.Freeze(true);
                ((UIUDOBean)tempUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)tempUdo).LoadToForm(objForm);
                try
                {
                    // Item throws when the form has no "Load" user data source yet. The catch then
                    // creates it as a short number of size 5 and sets it, so the value ends up as
                    // "1" either way.
                    objForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    objForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    objForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                objForm.Freeze(false);
            }
        }

        /// <summary>
        /// Takes the active form rather than the event's current form, and loads the document from
        /// it without the second argument the add and update handlers pass.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form objForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The factory call sits outside the try, so an exception from it does not reach the
            // catch that refuses the delete.
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
            try
            {
                objForm.Freeze(true);
                ((UIUDOBean)tempUdo).LoadFromForm(objForm);
                // The delete goes ahead unless CanDelete on the udo field returns false, in which
                // case that field's error text is shown.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                objForm.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs before a load, so loading is never refused here.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Runs after a document is shown. It rebuilds tempUdo from the form, lets it adjust the
        /// form, and then sets the pick quantity as not editable.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form objForm = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
            try
            {
                objForm.Freeze(true);
                ((UIUDOBean)tempUdo).LoadFromForm(objForm);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(objForm);
                PickOrderHelper.SetPickQtyEditable(objForm, false);
            }
            catch (Exception ex)
            {
                // Errors here are only displayed. The load has already happened, so no bubble
                // event is refused.
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                objForm.Freeze(false);
            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_PickOrder form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
