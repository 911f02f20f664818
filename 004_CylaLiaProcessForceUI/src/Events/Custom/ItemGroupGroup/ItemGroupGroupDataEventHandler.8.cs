/*
 * Checks and syncs ItemGroupGroup records on SAP Business One forms around data events. The
 * before-add, before-update and before-delete handlers freeze the form and build a fresh document
 * from UdoFactoryClass. They fill it from the form and run a check. A failed check passes false
 * and the document's ErrorDescription to SetBubbleEvent, and a caught exception passes false and
 * its message. The after-update and after-load handlers write document state back onto the form,
 * and HandleEvent filters events by form type.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Registers this handler for data events of the "DORBEFEN_ItemGrpGrp" form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler() : base()
        {
        }
        /// <summary>
        /// Runs before a record is added. The document is filled from the form by LoadFromForm, and
        /// LoadToFormBeforeAdd must return true before SetBubbleEvent(true) is reached. A false
        /// result passes false with ErrorDescription and returns early, so the true call is
        /// skipped.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from ActiveForm rather than businessObjectInfo.FormUID, so the
                // result depends on which form is active when the event fires.
                SAPbouiCOM.Form oForm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    // A new document is created for each event, so nothing is kept between
                    // handlers. If the factory returns another type, the as casts yield null, the
                    // next call throws NullReferenceException, and the catch below reports it.
                    IItemGroupGroup es = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup);
                    (es as UIUDOBean).LoadFromForm(oForm);
                    if (!(es as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    {
                        SetBubbleEvent(false, es.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when the check
                    // fails, returns early or throws.
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Follows the same steps as the add path, but the check is LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    IItemGroupGroup es = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup);
                    (es as UIUDOBean).LoadFromForm(oForm);
                    if (!(es as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    {
                        SetBubbleEvent(false, es.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one looks the form up by
                // businessObjectInfo.FormUID instead of taking the active form.
                SAPbouiCOM.Form oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    oForm.Freeze(true);
                    IItemGroupGroup ign = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup);
                    (ign as UIUDOBean).LoadToForm(oForm);
                    try
                    {
                        // Item throws when the form has no "Load" user data source yet. The catch
                        // then adds it as a short number of size 5 and writes "4", so the value is
                        // set on both paths.
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // This handler has no inner catch, so unlike the before handlers an exception
                    // is not passed to SetBubbleEvent. It propagates once the form is unfrozen.
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try. A factory exception therefore
                // skips the inner catch and reaches the outer rethrow before the form is frozen.
                IItemGroupGroup itemGroupGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                try
                {
                    oForm.Freeze(true);
                    (itemGroupGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    // CanDelete decides the outcome. When it returns true, this handler passes
                    // nothing to SetBubbleEvent.
                    if (!itemGroupGroup.CanDelete())
                        SetBubbleEvent(false, itemGroupGroup.ErrorDescription);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    // The document reads the form and then writes back to it, so whatever
                    // LoadToForm sets from the loaded values appears once a record loads.
                    IItemGroupGroup itemGroupGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    (itemGroupGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    (itemGroupGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// If FormTypeEx is null, calling Equals on it throws NullReferenceException, which the
        /// catch rethrows.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_ItemGrpGrp" are handled, matching the EnableEvent
                // attribute; the comparison is case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
            }
            catch { throw; }
        }
    }
}
