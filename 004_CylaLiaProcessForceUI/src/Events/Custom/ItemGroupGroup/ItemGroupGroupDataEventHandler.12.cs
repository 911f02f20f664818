/*
 * Validates and refreshes the item group group form around SAP Business One data events. Each
 * handler builds a fresh document object through UdoFactoryClass, copies the form's contents into
 * it, and lets that object decide whether an add, update or delete may go on. A veto goes through
 * SetBubbleEvent, carrying either the object's ErrorDescription or the caught exception's message.
 * Every handler that touches the form freezes it first and unfreezes it in a finally block.
 * HandleEvent limits dispatch to one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// This handles data events only for the DORBEFEN_ItemGrpGrp form type. Each "before" handler
    /// validates form data and can veto the operation, and each "after" handler reloads the form.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    [Log(AttributeExclude = false)]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reads whichever form has focus, not the one named by businessObjectInfo.FormUID.
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    IItemGroupGroup itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                    // A false result cancels the add and shows ErrorDescription. Otherwise
                    // bubbling is allowed explicitly.
                    if (!((itemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(form)))
                        this.SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                    else
                        this.SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    // Any exception from the factory, the load or the check cancels the add and
                    // shows its message instead of propagating.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs after a veto or an exception as well, so a failed check does not leave
                    // the form frozen.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                // Only errors from fetching the active form or from unfreezing reach this point,
                // because the inner catch handles everything else. They are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// No work is done after an add completes.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    IItemGroupGroup itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;

                    (itemGroupGroup as UIUDOBean).LoadFromForm(form);

                    // Same flow as the add check, but runs the update-specific validation.
                    if (!((itemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(form)))
                        this.SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                    else
                        this.SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one looks the form up by the event's FormUID
                // instead of taking the active form.
                SAPbouiCOM.Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    // There is no inner catch here, so failures propagate to the caller rather
                    // than setting a veto.
                    form.Freeze(true);
                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when the "Load" user data source is missing, which sends
                        // control to the catch.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        // Creates "Load" as a short-number source of size 5 so that the same value
                        // can then be set.
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The object is created outside the inner try, so a factory failure is rethrown
                // rather than turned into a veto.
                IItemGroupGroup itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                try
                {
                    form.Freeze(true);
                    (itemGroupGroup as UIUDOBean).LoadFromForm(form);

                    // Only a failed CanDelete vetoes the delete. When it passes, bubbling is left
                    // as it is.
                    if (!(itemGroupGroup.CanDelete()))
                        SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    IItemGroupGroup itemGroupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    (itemGroupGroup as UIUDOBean).LoadFromForm(form);
                    (itemGroupGroup as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // An error while refreshing reports its message through SetBubbleEvent.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive comparison with FormTypeEx, matching the form type in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
