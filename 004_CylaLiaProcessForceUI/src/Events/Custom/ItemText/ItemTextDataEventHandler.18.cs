/*
 * Handles the SAP Business One data events (add, update, delete, load) of the item text form by
 * routing each one through an IItemText bean built by UdoFactoryClass. Each handler freezes the
 * form, creates a new bean, and usually fills it from the form with LoadFromForm. The before-add,
 * before-update and before-delete handlers then let the bean's checks decide, through
 * SetBubbleEvent, whether the operation goes ahead. The after handlers reset user data sources or
 * write bean state back to the form. HandleEvent filters events by FormTypeEx, so only the item
 * text form's events reach these handlers.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding.CommandBridging;
using CylaLia.Core.Lockers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.Interfaces;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// The form type here is the same string that HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes whichever form is active when the event fires, not the form named by
                // businessObjectInfo.FormUID.
                Form form= ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing keeps the form from repainting while the bean reads and writes its
                    // fields; the finally block below always undoes it.
                    form.Freeze(true);

                    // attaching to uibean
                    IItemText uiubean = UdoFactoryClass.CreateDocument(string.Empty,
                                                                      ObjectTypes.etItemText) as IItemText;
                    (uiubean as UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd returns false to reject the add, and the bean's
                    // ErrorDescription becomes the cancellation message; true lets the add
                    // continue.
                    if (!(uiubean as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, uiubean.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception while building or checking the bean also cancels the add, with
                    // the exception message as the reason.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs on success, rejection or exception, so the form is not left frozen.
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Empties the "GroupName" user data source once the add has gone through; Item
                // throws if that source does not exist on the form.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value="";     
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // attaching to uibean

                    IItemText uiubean = UdoFactoryClass.CreateDocument(string.Empty,
                                                                      ObjectTypes.etItemText) as IItemText;
                    (uiubean as UIUDOBean).LoadFromForm(form);

                    // Same gate as the add path: a false result cancels the update and reports the
                    // bean's ErrorDescription.
                    if (!(uiubean as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, uiubean.ErrorDescription);
                    else
                        SetBubbleEvent(true);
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
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one looks up the form by the event's FormUID
                // instead of taking the active form.
                SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                // This bean is not filled from the form first; LoadToForm writes the state of the
                // newly created bean straight to the form.
                IItemText iteml = UdoFactoryClass.CreateDocument(string.Empty, 
                                   ObjectTypes.etItemText) as IItemText;
                try
                {
                    form.Freeze(true);
                    (iteml as UIUDOBean).LoadToForm(form);
                  
                    // Item throws when the "Load" source is missing, so the catch creates it and
                    // then sets the value.
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch (Exception)
                    {
                        // Creates "Load" as a short-number source of size 5 so that the next line
                        // can assign "4".
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;

                IItemText iteml = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etItemText) as IItemText;
                try
                {
                    form.Freeze(true);
                    (iteml as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns false, a status-bar message is shown and the delete
                    // is cancelled with the bean's ErrorDescription.
                    if (!iteml.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, iteml.ErrorDescription);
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
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The round trip reads the loaded record into the bean and writes the bean's
                    // view back, all under a single freeze.
                    form.Freeze(true);
                    //// attaching to UI Bean
                    IItemText item_t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etItemText) as IItemText;
                    (item_t as UIUDOBean).LoadFromForm(form);
                    (item_t as UIUDOBean).LoadToForm(form);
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
            catch (Exception exc)
            {
                throw;
            }
        }
        /// <summary>
        /// Only events from forms of type "DORBEFEN_IText" reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is ordinal and case-sensitive, so only the exact form type matches,
            // and a null FormTypeEx throws NullReferenceException.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }
}
