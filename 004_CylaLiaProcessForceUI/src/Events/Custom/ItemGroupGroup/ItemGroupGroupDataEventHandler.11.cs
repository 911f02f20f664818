/*
 * Runs validation and form refresh for SAPbouiCOM forms of type DORBEFEN_ItemGrpGrp whenever their
 * data is added, updated, deleted or loaded. Each handler builds a new item group group document
 * from the UDO factory and fills it from the form with LoadFromForm. Before-events then ask that
 * document to validate, and veto the event through SetBubbleEvent with its ErrorDescription;
 * after-events write the document back to the form. Each handler freezes the form while it works
 * and unfreezes it in a finally block. No state is kept between calls.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Bins.ItemGroupGroup;
using CylaLia.ProcessForce.API.Configurations;
using CylaLia.ProcessForce.API.Configurations.ItemGroupGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.DocumentForms;
using CylaLia.Core.UI.Attributes;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// The form type named here is the same string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Vetoes the add when the document's LoadToFormBeforeAdd check fails, and otherwise lets
        /// it proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Takes the currently active form, not the form named by
                // businessObjectInfo.FormUID as OnFormDataUpdateAfter does.
                SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // its fields. The finally block unfreezes it even when an exception is thrown.
                    oForm.Freeze(true);
                    // The `as` cast yields null if the factory returns another type. LoadFromForm
                    // would then throw, and the catch below turns that into a vetoed add.
                    API.Documents.ItemGroupGroup.IItemGroupGroup oItemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;

                    oItemGroupGroup.LoadFromForm(oForm);
                    // False blocks the add and shows the document's ErrorDescription; true
                    // explicitly lets the add continue.
                    if (!oItemGroupGroup.LoadToFormBeforeAdd(oForm))
                        SetBubbleEvent(false, oItemGroupGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // An exception here does not propagate: it becomes a cancelled event carrying
                    // the exception message.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Reached only if getting the active form or unfreezing it throws; the rethrow
                // keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// No work is done after an add; the try block is empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as the add handler, but validates with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    API.Documents.ItemGroupGroup.IItemGroupGroup oItemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;

                    oItemGroupGroup.LoadFromForm(oForm);
                    if (!oItemGroupGroup.LoadToFormBeforeUpdate(oForm))
                        SetBubbleEvent(false, oItemGroupGroup.ErrorDescription);
                    else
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Looks the form up by the event's FormUID instead of using the active form.
                SAPbouiCOM.Form oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // There is no inner catch here, so any failure unfreezes the form and then
                    // propagates to the caller.
                    oForm.Freeze(true);

                    API.Documents.ItemGroupGroup.IItemGroupGroup oItemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                    oItemGroupGroup.LoadFromForm(oForm);
                    // Reading the form and writing it straight back refreshes the form from the
                    // document after the update.
                    oItemGroupGroup.LoadToForm(oForm);

                    // If the "Load" user data source does not exist yet, Item throws. The catch
                    // then creates it as a short number of size 5 and sets the same value.
                    try
                    {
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
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Vetoes the delete only when CanDelete fails. When the check passes, SetBubbleEvent is
        /// not called at all.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try. A factory failure therefore skips
                // the inner catch and is rethrown, before the form is frozen.
                API.Documents.ItemGroupGroup.IItemGroupGroup oItemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                try
                {
                    oForm.Freeze(true);

                    oItemGroupGroup.LoadFromForm(oForm);
                    if (!oItemGroupGroup.CanDelete())
                        SetBubbleEvent(false, oItemGroupGroup.ErrorDescription);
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the document round trip refreshes the form contents.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    API.Documents.ItemGroupGroup.IItemGroupGroup oItemGroupGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;

                    oItemGroupGroup.LoadFromForm(oForm);
                    oItemGroupGroup.LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    // An after-event cannot undo the load, but the exception message is still
                    // reported through SetBubbleEvent.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Equals does a case-sensitive ordinal comparison. A null FormTypeEx would throw, and that
        /// exception is rethrown.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_ItemGrpGrp are handled, matching the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
