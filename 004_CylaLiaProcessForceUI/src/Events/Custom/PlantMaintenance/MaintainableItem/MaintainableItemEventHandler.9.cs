/*
 * Handles events on the maintainable item form in the SAP Business One UI. Double clicks on the
 * attachments matrix go to the shared attachments helper, which tracks whether a file dialog is
 * open through a static flag on MaintainableItemForm. A form status change rebuilds the document
 * from the form so that the assigned objects controls can be enabled or disabled. After validating
 * a watched field, the handler loads the form into a document, fills in a default commission date,
 * clears fields that depend on emptied codes, and writes the document back to the form.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    internal partial class MaintainableItemEventHandler : ApplicationItemEvent
    {
        #region events
        /// <summary>
        /// Only the attachments matrix item is handled, and the shared helper opens the attachment
        /// at the row's FullPath column.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region double click on attachments
            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_MIT2")
                {
                    // The flag is copied into a local so that the helper can change it through
                    // ref, and the new value is stored back on the form class afterwards.
                    var IsFileDialogDisplayed = MaintainableItemForm.IsFileDialogDisplayed;
                    Attachments.AttachmentsMatrixOnDoubleClickAfter("DORBEFEN_MIT2", "FullPath", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintainableItem, itemEvent, ref IsFileDialogDisplayed);
                    MaintainableItemForm.IsFileDialogDisplayed = IsFileDialogDisplayed;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            #endregion
        }
        #endregion

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            #region Add
            try
            {

                Form form = menuEvent.CurrentForm;
                // The document is filled from the form first so that the access rules see the
                // current field values, including unsaved edits.
                IMaintainableItem UDOBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintainableItem);
                (UDOBean as UIUDOBean).LoadFromForm(form);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, UDOBean);
            }
            catch (Exception ex)
            {
                throw;
            }
            #endregion
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if(itemEvent.ItemChanged)
                {

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Nothing happens unless the value really changed and the item is one of those
                // listed in ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing while several fields are
                        // rewritten, and the finally block always unfreezes it.
                        form.Freeze(true);
                        // Changes are made on the document and pushed back to the form in a single
                        // LoadToForm call after all the checks.
                        IMaintainableItem UDOBeanInterface = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintainableItem);
                        (UDOBeanInterface as UIUDOBean).LoadFromForm(form);
                        CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItem UDOBean = null;

                        UDOBean = UDOBeanInterface as CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItem;
                        // A minimum or maximum date counts as unset and becomes today's date.
                        if (UDOBean.U_CommissionDate == DateTime.MinValue || UDOBean.U_CommissionDate == DateTime.MaxValue)
                        {
                            UDOBean.U_CommissionDate = DateTime.Today;
                        }
                        else
                        {
                            var date = string.Format("{0:yyyy-MM-dd hh:mm:ss}", UDOBean.U_CommissionDate);

                            // A date whose day part formats as "1899-12-30" is also treated as
                            // empty. For example, the text "1899-12-30 12:00:00" is cut to its
                            // first ten characters, matches, and is replaced with today.
                            if (date.Substring(0,10) == "1899-12-30")
                            {
                                UDOBean.U_CommissionDate = DateTime.Today;
                            }
                        }

                        // When a code field is emptied, its dependent name, type and detail fields
                        // are cleared so that values from the previous code do not stay on the
                        // form.
                        if (string.IsNullOrEmpty(UDOBean.U_ParentMICode))
                        {
                            UDOBean.U_ParentMIName = "";
                            UDOBean.U_ParentMIType = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.MaintainableItemType.Undefined;
                        }
                        
                        if (string.IsNullOrEmpty(UDOBean.U_ItemCode))
                        {
                            UDOBean.U_ItemName = "";
                            UDOBean.U_RevisionCode = "";
                            UDOBean.U_EquipmentCard = "";
                        }

                        if(string.IsNullOrEmpty(UDOBean.U_MIClass))
                        {
                            UDOBean.U_MICategory = "";
                        }

                        if (string.IsNullOrEmpty(UDOBean.U_FixedAssetNo))
                        {
                            UDOBean.U_FixedAssetName = "";
                        }

                        (UDOBeanInterface as UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The COM reference to the form is released here, whether or not the
                        // validation succeeded.
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
