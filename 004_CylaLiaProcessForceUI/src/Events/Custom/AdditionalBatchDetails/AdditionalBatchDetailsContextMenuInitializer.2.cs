/*
 * Adds custom entries to the submenu of menu "1280" just before a form's context menu appears, and
 * removes them again in the after-event for forms of type DORBEFEN_AdtBtch. A right-click on the
 * matrix item idtPrpMtx first has MatrixContextMenuManager build its shared matrix collection once
 * and then add its own row entries. The remaining entries are added in four separate try blocks,
 * and each block is skipped when the form is in find mode. OnRightClickAfter removes each entry by
 * its unique ID only when it exists.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    internal class AdditionalBatchDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Runs before the context menu is shown. Each entry is appended to the end of submenu
        /// "1280", so the entries appear in the same order as the blocks below.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            #region Show Additional Batch Datails Contonet Menu on Planning Matrix  
            if (eventInfo.ItemUID == "idtPrpMtx")
            {
                // The flag stops the matrix collection from being rebuilt on every right-click:
                // only the first right-click on idtPrpMtx builds it, and later ones reuse it.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }
                // This step is not inside any try block. If MatrixContextMenuManager throws here,
                // the exception reaches the caller and none of the entries below are added.
                SAPbouiCOM.MenuItem mnuItem = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref mnuItem);
            }
            #endregion

            // Any exception in this block is discarded, and the blocks after it still run. A
            // failure here therefore costs only the traceability entries.
            try
            {
                if (eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    SAPbouiCOM.MenuCreationParams oCreationPackage = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams);
                    SAPbouiCOM.MenuItem oMenu = ConnectionHolder.Application.Menus.Item("1280");
                    SAPbouiCOM.Menus oMenus = oMenu.SubMenus;

                    // Both batch traceability entries are added only for non-browser clients. In
                    // the browser client this block adds nothing, and later blocks are unaffected.
                    if (ConnectionHolder.Application.ClientType != SAPbouiCOM.BoClientType.ct_Browser)
                    {
                        oCreationPackage.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                        oCreationPackage.UniqueID = "adtb_btpr";
                        oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_Complaint_BatchTraceability");
                        oCreationPackage.Enabled = true;
                        // Count + 1 places the entry after the last existing one. For example,
                        // with 5 entries already present, the new entry takes position 6.
                        oCreationPackage.Position = oMenu.SubMenus.Count + 1;
                        oMenus.AddEx(oCreationPackage);

                        // The same creation package is reused, with every property set again.
                        // Position is recomputed after the first AddEx, so in the example above
                        // the 360 entry takes position 7, right after the first entry.
                        if (CylaLia.ProcessForce.API.Tools.AppEngine.AppEngineManager.IsAEEnabled())
                        {
                            oCreationPackage.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                            oCreationPackage.UniqueID = "adtb_btpr360";
                            oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_Complaint_BatchTraceability360");
                            oCreationPackage.Enabled = true;
                            oCreationPackage.Position = oMenu.SubMenus.Count + 1;
                            oMenus.AddEx(oCreationPackage);
                        }
                    }
                }
            }
            catch (Exception) { }

            try
            {
                if (eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    SAPbouiCOM.MenuCreationParams oCreationPackage = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams);
                    SAPbouiCOM.MenuItem oMenu = ConnectionHolder.Application.Menus.Item("1280");
                    SAPbouiCOM.Menus oMenus = oMenu.SubMenus;
                    oCreationPackage.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                    // The UniqueID is the same string as its translation key. The click handler
                    // matches this ID with StartsWith.
                    oCreationPackage.UniqueID = "DORBEFEN_CreateQualityControlTestOrPool";
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_CreateQualityControlTestOrPool");
                    oCreationPackage.Enabled = true;
                    oCreationPackage.Position = oMenu.SubMenus.Count + 1;
                    oMenus.AddEx(oCreationPackage);
                }
            }
            catch (Exception) { }

            try
            {
                if (eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    SAPbouiCOM.MenuCreationParams oCreationPackage = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams);
                    SAPbouiCOM.MenuItem oMenu = ConnectionHolder.Application.Menus.Item("1280");
                    SAPbouiCOM.Menus oMenus = oMenu.SubMenus;
                    oCreationPackage.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = "btrep";
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_BatchTransactionReport");
                    oCreationPackage.Enabled = true;
                    oCreationPackage.Position = oMenu.SubMenus.Count + 1;
                    oMenus.AddEx(oCreationPackage);
                }
            }
            catch (Exception) { }

            try
            {
                if (eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    SAPbouiCOM.MenuCreationParams oCreationPackage = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams);
                    SAPbouiCOM.MenuItem oMenu = ConnectionHolder.Application.Menus.Item("1280");
                    SAPbouiCOM.Menus oMenus = oMenu.SubMenus;
                    oCreationPackage.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = "CrtAct";
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_NewActivity");
                    oCreationPackage.Enabled = true;
                    oCreationPackage.Position = oMenu.SubMenus.Count + 1;
                    oMenus.AddEx(oCreationPackage);

                    //Activity Report
                    oCreationPackage.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = "ActRpt";
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_RelatedActivities");
                    oCreationPackage.Enabled = true;
                    oCreationPackage.Position = oMenu.SubMenus.Count + 1;
                    oMenus.AddEx(oCreationPackage);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Runs after the right-click has been handled, and acts only when formTypeEx is
        /// DORBEFEN_AdtBtch. All six custom entries are removed here, while the matrix entries are
        /// left to MatrixContextMenuManager.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_AdtBtch")
            {
               var document = eventInfo.CurrentForm;                                           
                try
                { 
                    SAPbouiCOM.MenuItem mnuItem = ConnectionHolder.Application.Menus.Item("1280");
                    // Each removal checks Exists first, because some entries may never have been
                    // added. The browser client, a disabled AppEngine, find mode or a failed block
                    // can each leave entries out.
                    if (mnuItem.SubMenus.Exists("adtb_btpr"))
                    {
                        mnuItem.SubMenus.RemoveEx("adtb_btpr");
                    }
                    if (mnuItem.SubMenus.Exists("adtb_btpr360"))
                    {
                        mnuItem.SubMenus.RemoveEx("adtb_btpr360");
                    }
                    if (mnuItem.SubMenus.Exists("btrep"))
                    {
                        mnuItem.SubMenus.RemoveEx("btrep");
                    }
                    if (mnuItem.SubMenus.Exists("DORBEFEN_CreateQualityControlTestOrPool"))
                    {
                        mnuItem.SubMenus.RemoveEx("DORBEFEN_CreateQualityControlTestOrPool");
                    }
                    if (mnuItem.SubMenus.Exists("ActRpt"))
                    {
                        mnuItem.SubMenus.RemoveEx("ActRpt");
                    }
                    if (mnuItem.SubMenus.Exists("CrtAct"))
                    {
                        mnuItem.SubMenus.RemoveEx("CrtAct");
                    }
                }
                catch (Exception) { }
            }           
        }
    }
}
