/*
 * Collects string constants for a business partner form with form type "134": a context menu UID,
 * IDs of added items, column names in the addresses list, numeric item IDs, and a choose-from-list
 * UID. There is no logic; the nested types only group the names.
 */
using CylaLia.Core.UI;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.UI.XML;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Tools.Enums;

namespace CylaLia.ProcessForce.UI.Forms.SAP.BusinessParnters
{
    class BusinessParntersForm
    {
        public const string FormTypeEx = "134";
        
        internal class ContextMenu
        {
            public const string SupplierScoreCard = "SSCcm";
        }
        #region Controls
        /// <summary>
        /// Constants in a struct are static, so they are read through the type name and no instance
        /// is ever needed.
        /// </summary>
        internal struct Controls
        {
            public const string DeliveryTime_label = "DelTimeL";
            public const string InternalLeadTime_label = "iLeadTimL";
            public const string ReceiveLeadTime_label = "rLeadTimL";
            public const string DefaultPriorityForProduction_label = "DfltPrtyT";
            public const string DeliveryTime_editBox = "DelTimeE";
            public const string InternalLeadTime_editBox = "iLeadTimE";
            public const string ReceiveLeadTime_editBox = "rLeadTimE";
            public const string DefaultPriorityForProduction_comboBox = "DfltPrtyC";

        /// <summary>
        /// These column names start with U_, the SAP Business One prefix for user-defined fields.
        /// </summary>
        internal struct AddressesListBox
            {
                public const string uid = "178";
                public struct Columns
                {
                    public const string DeliveryTime = "U_DelTimeSlot";
                    public const string InternalLeadTime = "U_ILeadTime";
                    public const string ReceiveLeadTime = "U_RLeadTime";
                }
            }
            /// <summary>
            /// Controls.General and SAPControls.General share a simple name but are distinct types,
            /// so references must keep the outer type name.
            /// </summary>
            internal class General
            {
                public const string QcQualificationStaticText = "QcQualLbl";
                public const string QcQualificationLinkButton = "QcQualLnk";
                public const string QcQualificationEditText = "QcQualTbx";
            }
        }

        /// <summary>
        /// Numeric UIDs, kept apart from the short text IDs in Controls.
        /// </summary>
        internal struct SAPControls
        {
            public const string Territory_label = "343";
            public const string Territory_editBox = "345";
            public const string AliastName_label = "2013";
            public const string AliastName_editBox = "2014";
            public const string GLN_label = "1470002109";
            public const string GLN_editBox = "1470002110";

            internal class Payment
            {
                public const string PaymentTermsLinkedButton = "77";
            }

            internal class General
            {
                public const string SellerStaticText = "59";
                public const string SellerComboBox = "52";
            }
        }

        internal class ChooseFromLists
        {
            public const string QcQualifications = "CFL_QCQualCode";
        }
        #endregion
    }
}
