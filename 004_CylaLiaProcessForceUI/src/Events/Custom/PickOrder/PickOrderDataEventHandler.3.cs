/*
 * Handles data events for forms of type "DORBEFEN_PickOrder". Before an add or update, it builds a
 * fresh pick order document from the form, lets that document validate and write back to the form,
 * and cancels the event if this fails. After the action, it passes the outcome to the same
 * document. That document is kept in the field tempUdo, so each After handler relies on the
 * matching Before handler having run first on this instance. Serial or batch quantity mismatches,
 * whether thrown directly or wrapped as an inner exception, cancel the action and open a selector
 * at the first line managed by serial ("S") or batch ("B").
 */
using DlhSoft.ProjectData.GanttChart;
using DlhSoft.ProjectData.GanttChart.Model;
using SAPbouiCOM;
using System;

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.Core.Messaging;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.Messaging.Helpers;
using CylaLia.Core;
using CylaLia.Core.Exceptions.Helpers;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
        {
        }


        /// <summary>
        /// Reads the form into a new pick order document, then lets it prepare the form for the
        /// add. Any failure cancels the add through SetBubbleEvent(false, message) instead of
        /// throwing.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suppresses repainting while the document reads and rewrites form
                    // data. The finally block always undoes it, including when the add is
                    // cancelled.
                    form.Freeze(true);

                    // A new document replaces whatever tempUdo held, so the After handler sees the
                    // state built for this add.
                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PickOrder) as IPickOrder;

                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);


                    // A false result cancels the add and shows ErrorDescription as the message.
                    if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (SerialNumberQuantityMissMatchException ex)
                {
                    // Cancels the add, then opens the selector at the first serial-managed line so
                    // the user can correct the quantities.
                    SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo,
                        PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo,
                        PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
                catch (Exception ex)
                {
                    // Any other error still cancels the add. The inner exception check catches
                    // mismatch exceptions that reach this handler wrapped by another exception.
                    SetBubbleEvent(false, ex.Message);

                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                        }

                        if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions from outside the inner try reach here, such as those from
                // reading CurrentForm. They are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document that OnFormDataAddBefore stored in tempUdo.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    (tempUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                   
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors the add path, but a failed LoadToFormBeforeUpdate cancels without a message, and
        /// success sets the bubble flag to true explicitly.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // Unlike the add path, the result is stored without casting to IPickOrder.
                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PickOrder);

                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);

                    if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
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
                    PickOrderHelper.ShowSelector(form, tempUdo,
                        PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo,
                        PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);

                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                        }

                        if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After reporting the outcome, the document is written back to the form. The user data
        /// source "Load" is then set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (tempUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(form);
                    // Item throws if "Load" does not exist yet. The catch then creates it as a
                    // short number and sets it, so the value is "1" either way.
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Vetoes the delete unless CanDelete allows it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the form from the application's active form rather than from
                // businessObjectInfo.
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try. A factory error therefore goes to
                // the outer rethrow instead of cancelling the delete with a message.
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PickOrder);

                try
                {
                    form.Freeze(true);

                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);

                    // When CanDelete reports false, the delete is cancelled with ErrorDescription
                    // as the message.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }


        }


        /// <summary>
        /// Has no logic, so a load always proceeds.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// After a record is loaded, rebuilds the document from the form, lets it adjust the form,
        /// and makes the pick quantity read-only.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PickOrder);

                try
                {
                    form.Freeze(true);

                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);

                    (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                    // Pick quantity is not editable on a record that has just been loaded.
                    PickOrderHelper.SetPickQtyEditable(form, false);
                }
                catch (Exception ex)
                {
                    // Errors here are shown to the user instead of rethrown, and the load itself
                    // is not cancelled.
                    Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Returns true only for form type "DORBEFEN_PickOrder", so the handlers above apply only
        /// to that form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
