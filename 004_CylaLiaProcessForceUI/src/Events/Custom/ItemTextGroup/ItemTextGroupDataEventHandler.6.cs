/*
 * Handles the add, update, delete and load data events of the item text group form. Each handler
 * gets an empty IItemTextGroup from UdoFactoryClass, fills it from the form, and then either
 * validates it or writes its values back to the form. Before-events pass the outcome to
 * SetBubbleEvent, where false carries the document's ErrorDescription or an exception message and
 * refuses the operation. The form is frozen for the duration of the work and unfrozen in a finally
 * block. HandleEvent decides which events reach these handlers.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Services;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.MessageBoxMgr;
using CylaLia.ProcessForce.API.Bins;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// Registers the handler for the form type DORBEFEN_ItemTxtGrp; HandleEvent checks the same
    /// string, so both must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the currently active form rather than the form named in businessObjectInfo, so it
        /// assumes the form that raised the add is the one in front.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form redrawing while the document reads and writes its
                    // fields; the finally block unfreezes it even when an exception is thrown.
                    form.Freeze(true);

                    // A new empty document is built on every event, so no state carries over
                    // between events. If the factory returns another type, the as cast gives null
                    // and the next line throws, which the catch below turns into a refused add.
                    IItemTextGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;

                    document.LoadFromForm(form);

                    // A false result from LoadToFormBeforeAdd means the document rejected the
                    // data, and its ErrorDescription becomes the message shown with the refusal.
                    if (!document.LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                    
                }
                catch (Exception ex)
                {
                    // Exceptions from inside the frozen block refuse the add rather than
                    // propagate. Only failures outside it, such as reading the active form, reach
                    // the outer catch and are rethrown.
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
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
        /// Follows the same path as the add handler, but validates with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    IItemTextGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;

                    document.LoadFromForm(form);

                    if (!document.LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one looks the form up by the FormUID of the
                // event, so it targets the form that saved even if another form is active.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    form.Freeze(true);
                    IItemTextGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    document.LoadFromForm(form);
                    // Writes the document's values back into the form after the save.
                    document.LoadToForm(form);

                    try
                    {
                        // If no "Load" user data source exists yet, Item throws. The catch then
                        // creates it as a short number of size 5 and sets "4" again, so the first
                        // update on a form creates it. This block has no catch of its own, so
                        // errors here are rethrown rather than reported through SetBubbleEvent.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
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

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;


                // The document is created outside the inner try, so a factory failure is rethrown
                // instead of becoming a refused delete.
                IItemTextGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;

                try
                {
                    form.Freeze(true);

                    document.LoadFromForm(form);

                    // Only a failing CanDelete refuses the delete; when it succeeds,
                    // SetBubbleEvent is not called here at all.
                    if (!document.CanDelete())
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    
                    IItemTextGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    // Round-trips the form through the document: the values that LoadFromForm
                    // reads are written back by LoadToForm.
                    document.LoadFromForm(form);
                    document.LoadToForm(form);

                    
                }

                catch (Exception ex)
                {
                    // Errors after a load are reported through SetBubbleEvent rather than
                    // rethrown.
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
        /// Returns true only for an exact, case-sensitive match. A null FormTypeEx throws, and the
        /// exception is rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events raised by the DORBEFEN_ItemTxtGrp form type reach the handlers above.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
