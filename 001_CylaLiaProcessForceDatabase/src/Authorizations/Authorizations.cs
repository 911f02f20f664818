/*
 * Builds the ProcessForce permission tree as data. The constructor sets this object to the main
 * permission and fills DocumentAuthorizations with one entry per node. Each entry gives an ID, a
 * display name, the ID of its parent, a default option and a depth level, and some entries also
 * carry an array of further IDs. The main node sits at level 1, area nodes such as Setup,
 * Production and Costing at level 2, and features below them at levels 3 and 4.
 */
using System.Collections.Generic;
using CylaLia.Core;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Authorizations
{
    [AuthorizationInstall]
    public partial class Authorizations : AuthorizationInfo
    {
        //Option : BoUPTOptions.bou_FullNone; BoUPTOptions.bou_FullReadNone; BoUPTOptions.bou_FullReadAdd;BoUPTOptions.bou_FullReadAddUpdate;BoUPTOptions.bou_FullReadUpdate
        public Authorizations()
        {
            // These four values match the first list entry below, so a change to the root's option
            // or level belongs in both places.
            this.PermissionID = PROCESS_FORCE_MAIN_PERMISSION_ID;
            this.Name = PROCESS_FORCE_MAIN_PERMISSION_NAME;
            this.Option = BoUPTOptions.bou_FullReadNone;
            Level = 1;
            // A new list is created on each construction, so entries never carry over between
            // instances.
            DocumentAuthorizations = new List<DocumentAuthorizationInfo>();

            // The root entry is the only one whose parent argument is empty; every other entry
            // names a parent ID.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_MAIN_PERMISSION_ID, PROCESS_FORCE_MAIN_PERMISSION_NAME, "", BoUPTOptions.bou_FullReadNone, 1));

            #region Setup
            // The last argument is always one more than the parent's level: Setup hangs under main
            // (1), so it is 2, and its children below are 3; keep this rule when adding nodes.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_SETUP_PERMISSION_ID, "Setup", PROCESS_FORCE_MAIN_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 2));

            // Display names repeat across branches ("Production" here and at level 2,
            // "Ingredients" under Setup and under Stock Managment), so only the ID and parent
            // arguments separate such entries in this list.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_SETUP_PRODUCTION_PERMISSION_ID, "Production", PROCESS_FORCE_SETUP_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_SETUP_ITEMDETAILS_PERMISSION_ID, "Item Details", PROCESS_FORCE_SETUP_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_SETUP_COMPLAINTS_PERMISSION_ID, "Complaints", PROCESS_FORCE_SETUP_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_SETUP_VEHICLEINSPECTION_PERMISSION_ID, "Vehicle Inspection", PROCESS_FORCE_SETUP_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_SETUP_INGREDIENTS_PERMISSION_ID, "Ingredients", PROCESS_FORCE_SETUP_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_SETUP_QC_PERMISSION_ID, "Quality Control", PROCESS_FORCE_SETUP_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_SETUP_PM_PERMISSION_ID, "Plant Maintenance", PROCESS_FORCE_SETUP_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));
            #endregion

            #region Purchasing
            // Purchasing, the business-partner node, Quality Control and Complaints get no
            // children in this list, while Costing and Plant Maintenance gain theirs in the region
            // at the end.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_PURCHASING_PERMISSION_ID, "Purchasing", PROCESS_FORCE_MAIN_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 2));
            #endregion

            #region Business Partners
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_BUSINESSPARTNERS_PERMISSION_ID, "Business Parnters", PROCESS_FORCE_MAIN_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 2));
            #endregion

            #region Stock Managment
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_STOCKMANAGMENT_PERMISSION_ID, "Stock Managment", PROCESS_FORCE_MAIN_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 2));

            // Stock Managment's only child, at level 3.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_INGREDIENTS_PERMISSION_ID, "Ingredients", PROCESS_FORCE_STOCKMANAGMENT_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));
            #endregion

            #region Production

            // Production parents five level-3 nodes here and, further down, BOMREPCR and BOMREP;
            // its children Routings, Bill of Materials and Manufacturing Orders receive level-4
            // entries at the end.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_PRODUCTION_PERMISSION_ID, "Production", PROCESS_FORCE_MAIN_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 2));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_ROUTINGS_PERMISSION_ID, "Routings", PROCESS_FORCE_PRODUCTION_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_BILLOFM_PERMISSION_ID, "Bill of Materials", PROCESS_FORCE_PRODUCTION_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_MANORDS_PERMISSION_ID, "Manufacturing Orders", PROCESS_FORCE_PRODUCTION_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_INVENTORY_PERMISSION_ID, "Inventory Transactions", PROCESS_FORCE_PRODUCTION_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_TECNOLOGY_PERMISSION_ID, "Technology", PROCESS_FORCE_PRODUCTION_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));
            #endregion

            #region Costing

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_COSTING_PERMISSION_ID, "Costing", PROCESS_FORCE_MAIN_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 2));
            #endregion

            #region Quality Control

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_QUALITYCONROL_PERMISSION_ID, "Quality Control", PROCESS_FORCE_MAIN_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 2));
            #endregion

            #region Complaints
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_COMPLAINTS_PERMISSION_ID, "Complaints", PROCESS_FORCE_MAIN_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 2));
            #endregion

            #region Plant Maintenance
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo(PROCESS_FORCE_PLANTMAINTENANCE_PERMISSION_ID, "Plant Maintenance", PROCESS_FORCE_MAIN_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 2));
            #endregion

            #region Calendar Updates
            // From here on, IDs are string literals rather than constants, and most entries pass a
            // sixth argument, a string array; it usually repeats the ID, but differs for this
            // entry, Scheduling and Costed Manufacturing Order.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("CT_DistrRule", "Select Distribution Rules", PROCESS_FORCE_MAIN_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 2, new[] { "DORBEFEN_DistrRule" }));

            // Hangs under Setup, not under the main node, so it sits at level 3.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_LicAssign", "ProcessForce License Administration", PROCESS_FORCE_SETUP_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3, new[] { "DORBEFEN_LicAssign" }));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_RscCalTool", "Calendar Updates", PROCESS_FORCE_ROUTINGS_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 4, new[] { "DORBEFEN_RscCalTool" }));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_ItemMassRep", "Mass Replace", PROCESS_FORCE_BILLOFM_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 4, new[] { "DORBEFEN_ItemMassRep" }));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_MORCSC", "Close Manufacturing Orders", PROCESS_FORCE_MANORDS_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 4, new[] { "DORBEFEN_MORCSC" }));

            // Both cost entries sit under Costing at level 3, one below Costing's level 2.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_CostRollUp", "Cost Roll-Up", PROCESS_FORCE_COSTING_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3, new[] { "DORBEFEN_CostRollUp" }));
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_CostRollOver", "Cost Roll-Over", PROCESS_FORCE_COSTING_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3, new[] { "DORBEFEN_CostRollOver" }));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_Scheduling", "Scheduling", PROCESS_FORCE_MANORDS_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 4, new[] { "DORBEFEN_MORSSC" }));

            // This entry and the next use bou_FullNone instead of bou_FullReadNone, the option
            // every other entry in the list uses.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_CostedMor", "Costed Manufacturing Order", PROCESS_FORCE_MANORDS_PERMISSION_ID, BoUPTOptions.bou_FullNone, 4, new[] { "DORBEFEN_CstdMoMts" }));

            // No array argument is passed here, nor for BOMREPCR, BOMREP, QC Test Status Controls
            // and MI Meter Parameters Freezed.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_MorOthersPrice", "Price on Others tab", PROCESS_FORCE_MANORDS_PERMISSION_ID, BoUPTOptions.bou_FullNone, 4));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_GanttChart", "Gantt Chart", PROCESS_FORCE_MANORDS_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 4, new[] { "DORBEFEN_GanttChart" }));

            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_DocStaChaWiz", "Document Status Change Wizard", PROCESS_FORCE_MANORDS_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 4, new[] { "DORBEFEN_DocStaChaWiz" }));

            // These are children of Production itself, so they are level 3 like Routings, not 4
            // like the manufacturing-order features above them.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_BOMREPCR", "BOMREPCR", PROCESS_FORCE_PRODUCTION_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_BOMREP", "BOMREP", PROCESS_FORCE_PRODUCTION_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));

            // The parent is the QC entry under Setup, not the level-2 Quality Control node, hence
            // level 4.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_QCTestStatCtrl", "QC Test Status Controls", PROCESS_FORCE_SETUP_QC_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 4));

            // The parent is the level-2 Plant Maintenance node rather than the Setup one, so its
            // level is 3.
            DocumentAuthorizations.Add(new DocumentAuthorizationInfo("DORBEFEN_PM_MI_ParFrezd", "MI Meter Parameters Freezed", PROCESS_FORCE_PLANTMAINTENANCE_PERMISSION_ID, BoUPTOptions.bou_FullReadNone, 3));
            #endregion
        }
    }

}
