/*
 * Validates and saves the data of forms whose type is "PreferredVendorsForm" by passing it through
 * a preferred-vendors UDO object, and keeps the parent form in step. Before an update or delete, a
 * new UDO is stored in tempUdo, filled from the form and checked, and the event is cancelled if
 * the check fails. After an update, the same tempUdo writes its data back and the default vendor
 * code is pushed into the parent form, whose id comes from the "ParentForm" user data source.
 * OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having set tempUdo on this handler
 * instance. COM objects obtained from the form are released in finally blocks.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using NLog;
using SAPbouiCOM;
using CylaLia.ProcessForce;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Rapid;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public partial class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }

        /// <summary>
        /// Stops the update if the parent form id is empty or that form is no longer open.
        /// Otherwise it copies the form into tempUdo with the true flag and lets
        /// LoadToFormBeforeUpdate decide whether the save may go ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A fresh UDO replaces any earlier tempUdo on each call. If the cast yields null, the
            // later UIUDOBean call throws, and the catch below cancels the update.
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PREFERRED_VENDORS)
                as CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;

            var form = businessObjectInfo.CurrentForm;

            try
            {
                string parentFormId = GetParentFormId(form);
                if (string.IsNullOrEmpty(parentFormId))
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    // Passes false as the bubble result so the save does not proceed while the
                    // parent form id is empty.
                    SetBubbleEvent(false);
                    return;
                }

                // Sprawdź czy formularz nadrzędny istnieje
                try
                {
                    // Forms.Item throws when no open form has this id, so the catch is the
                    // closed-parent path. The reference is released at once because only the
                    // form's existence is checked.
                    var parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                    Memory.ReleaseComObject(parentForm);
                }
                catch
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                // Teraz bezpiecznie zamroź formularz i pracuj z nim
                form.Freeze(true);

                // SAVE DATA FROM FORM TO UDO
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // VALIDATE
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    // A failed check cancels the update with the UDO's ErrorDescription and
                    // registers nothing with ExceptionHandler.
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception error)
            {
                // Any exception also cancels the update, so an error while reading the form never
                // lets the save through.
                SetBubbleEvent(false, error.Message);
                ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
            }
            finally
            {
                // The finally also runs after the early returns above, where Freeze(true) was
                // never called. The form is released here and must not be touched after this
                // method.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reuses tempUdo from OnFormDataUpdateBefore to refill the form, sets the "Load" user data
        /// source and OK mode only when ActionSuccess is true, and then tries to update the parent
        /// form whatever the result.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    // Everything in this block is skipped after a failed save, apart from
                    // unfreezing. An exception here is reported, and the parent refresh below
                    // still runs.
                    form.Freeze(true);

                    // Załaduj dane z UDO z powrotem do form DBDataSource
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (tempUdo as UIUDOBean).LoadToForm(form);

                        // Ustaw Load = 5
                        try
                        {
                            // If the "Load" source or any step here throws, the empty catch
                            // ignores it and the form is still set to OK mode.
                            var ds = form.DataSources;
                            var uds = ds.UserDataSources;
                            var load = uds.Item("Load");
                            try
                            {
                                load.ValueEx = 5.ToString();
                            }
                            finally
                            {
                                // Releases run from the innermost object outward, in the same
                                // order GetParentFormId uses.
                                Memory.ReleaseComObject(load);
                                Memory.ReleaseComObject(uds);
                                Memory.ReleaseComObject(ds);
                            }
                        }
                        catch
                        {
                        }

                        // Ustaw tryb na OK
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception error)
                {
                    // The error is only reported, so the parent refresh below still runs.
                    ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
                }
                finally
                {
                    form.Freeze(false);
                }

                // Odśwież elementy formularza Item Master Data
                try
                {
                    // A separate UDO is read from the form after the write-back, so the default
                    // vendor code comes from what the form now holds and not from tempUdo.
                    // LoadFromForm is called here without the true flag.
                    var preferredVendorDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PREFERRED_VENDORS) as CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                    (preferredVendorDoc as UIUDOBean).LoadFromForm(form);

                    // The parent id is looked up again because the parent form may have closed
                    // since the before-update check.
                    string parentFormId = GetParentFormId(form);
                    if (string.IsNullOrEmpty(parentFormId) == false)
                    {
                        // Sprawdź czy formularz nadrzędny nadal istnieje
                        Form parentForm = null;
                        try
                        {
                            // The empty catch leaves parentForm null, so a closed parent skips the
                            // refresh without any message.
                            parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                        }
                        catch { }

                        // AfterUpdate and the bubble cancel happen only when the parent form is
                        // open, and the parent is released before AfterUpdate runs.
                        if (parentForm != null)
                        {
                            // Ustaw default vendor w formularzu Item Master Data
                            SetDefaultVendor(parentForm, preferredVendorDoc.GetDefaultVendorCode());
                            Memory.ReleaseComObject(parentForm);

                            (preferredVendorDoc as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                            // Zablokuj wykonanie standardowej procedury SBO
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception error)
                {
                    // W przypadku błędu, kontynuuj bez odświeżania elementów
                    ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
                }
            }
            finally
            {
                // The outer finally releases the form even if the inner handlers throw.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Mirrors the update check: tempUdo is replaced, filled from the form without the true
        /// flag, and CanDelete decides. A false result cancels the delete with the UDO's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PREFERRED_VENDORS)
                as CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;

            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // SAVE DATA FROM FORM TO UDO
                (tempUdo as UIUDOBean).LoadFromForm(form);

                // VALIDATE
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception error)
            {
                // An exception while loading or checking also cancels the delete and is registered
                // through ExceptionHandler.
                SetBubbleEvent(false, error.Message);
                ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is done after a delete, and tempUdo keeps the object from the delete check.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        // Metoda pomocnicza do pobierania ID formularza nadrzędnego
        private string GetParentFormId(Form form)
        {
            // Returns the ValueEx of the "ParentForm" user data source. The return value is read
            // before the finally releases the three COM objects.
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var parentFormDS = userDataSources.Item("ParentForm");

            try
            {
                return parentFormDS.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(parentFormDS);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        // Metoda pomocnicza do ustawiania default vendor w parent form
        private void SetDefaultVendor(Form form, string vendorCode)
        {
            // Writes vendorCode into the Value of item "16" on the parent form. If that item's
            // Specific is not an EditText, vendorEdit is null and the assignment throws, which the
            // caller's catch reports.
            var items = form.Items;
            // Szukamy pola vendor w formularzu OITM (Item Master Data) - używamy ID 16
            var vendorItem = items.Item("16");
            var vendorEdit = vendorItem.Specific as EditText;

            try
            {
                vendorEdit.Value = vendorCode;
            }
            finally
            {
                Memory.ReleaseComObject(vendorEdit);
                Memory.ReleaseComObject(vendorItem);
                Memory.ReleaseComObject(items);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Builds a UDO from the just-loaded form with the true flag and lets LoadToFormAfterLoad
        /// refill the form, so loaded data passes through the same object as saves.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // Załaduj UDO ze stanu formularza i odśwież dane w formularzu
                var preferredVendorDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PREFERRED_VENDORS)
                    as CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                (preferredVendorDoc as UIUDOBean).LoadFromForm(form, true);
                (preferredVendorDoc as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Upewnij się że form jest w trybie OK mode (brak trybu Update)
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    // The mode is reset in the finally, so a form switched to update mode by the
                    // refill, or by a failure part way through it, still ends in OK mode.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles only events whose FormTypeEx exactly equals "PreferredVendorsForm", using C#'s
        /// ordinal, case-sensitive string comparison.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }
    }
}
