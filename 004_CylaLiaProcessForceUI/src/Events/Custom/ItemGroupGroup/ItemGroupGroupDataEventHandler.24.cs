/*
 * Runs validation and form refresh for the item group group user-defined object form in SAP
 * Business One, around add, update, delete and load. Each handler takes a form, freezes it,
 * creates a fresh IItemGroupGroup document through UdoFactoryClass, and moves data between form
 * and document with the UIUDOBean methods LoadFromForm and LoadToForm. The before-add,
 * before-update and before-delete handlers report failure through SetBubbleEvent with the
 * document's ErrorDescription or an exception message. HandleEvent limits all handling to forms of
 * type DORBEFEN_ItemGrpGrp.
 */
using CylaLia.Core.UI.Attributes;

using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using SAPbouiCOM;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;

    /// <summary>
    /// The same form type string is compared in HandleEvent at the end of the class.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
        {
        }

        /// <summary>
        /// The form's contents are first copied into a new document, then LoadToFormBeforeAdd
        /// decides the result. False passes the document's ErrorDescription to SetBubbleEvent; true
        /// calls it with no arguments.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form redrawing while values move, and the finally block
                    // undoes it even when an exception is turned into a SetBubbleEvent call.
                    form.Freeze(true);
                    var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_ItemGroupGroup) as IItemGroupGroup;
                    (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                    if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                    else
                        SetBubbleEvent();
                }
                catch (Exception e)
                {
                    // Errors inside the inner block are reported rather than thrown, so only a
                    // failure to read the active form reaches the outer catch and is rethrown.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
        }

        /// <summary>
        /// Follows the add path step for step, but the check is LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_ItemGroupGroup) as IItemGroupGroup;
                    (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                    if (!(itemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                    else
                        SetBubbleEvent();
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
            catch (Exception e)
            {
                throw;
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler looks the form up by the event's FormUID instead of taking the
                // active form.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // The new document is written to the form with LoadToForm without first
                    // reading from it, unlike the load-after handler.
                    form.Freeze(true);
                    (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_ItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(form);

                    ////trigger load...
                    try
                    {
                        // Item throws when the "Load" user data source is missing. The catch then
                        // adds it as a short number of size 5 and sets the value again.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                catch
                {
                    // Unlike the before-handlers, failures here are rethrown after the form is
                    // unfrozen rather than reported through SetBubbleEvent.
                    throw;
                }

                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }


        }

        /// <summary>
        /// SetBubbleEvent is called only when CanDelete returns false or an exception occurs; on
        /// success it is not called at all.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try. A failure here goes straight to
                // the outer catch and is rethrown, not reported.
                var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_ItemGroupGroup) as IItemGroupGroup;
                try
                {
                    form.Freeze(true);
                    (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                    if (!itemGroupGroup.CanDelete())
                        SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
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
            catch (Exception e)
            {
                throw;
            }

        }

        /// <summary>
        /// Reads the loaded form into the document and writes it straight back, so LoadToForm works
        /// on the values just loaded.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CT_ItemGroupGroup) as IItemGroupGroup;
                    (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                    (itemGroupGroup as UIUDOBean).LoadToForm(form);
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
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // string.Equals here is a case-sensitive ordinal match, so any other form type
                // returns false.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
            }
            catch (Exception e)
            {
                throw;
            }


        }
    }
}
