/*
 * Registers the item phrases form with its layout, menu and licences through LoadForm and leaves
 * construction and setup to AbstractFormInitializer. It also holds string ids for a rectangle, an
 * edit box and a choose-from-list on the form, and these must match the ids in the layout file.
 */
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
using System;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;
    using RequiredLicenceType = CylaLia.Core.License.RequiredLicenceType;

    /// <summary>
    /// The form type "DORBEFEN_OIPhra" is tied to menu "DORBEFEN_35"; it needs both the ProcessForce and
    /// SDKCore licences.
    /// </summary>
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new[] {"DORBEFEN_35"}, RequiredLicenceType.ProcessForce, RequiredLicenceType.SDKCore)]
    class ItemPhrasesForm : Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPhrasesForm(Application application) : base(application) { }
        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }

        #region Internal Structures
        internal class Controls
        {
            /// <summary>
            /// Id of the rectangle item; changing it here without changing the layout breaks any
            /// lookup by this id.
            /// </summary>
            public static String Rectangle = "ClassRect";
            /// <summary>
            /// Id of the edit box item, which is found only by this exact string.
            /// </summary>
            public static String PhCodeETB = "CodBox";
        }

        #region Internal Structures 
        internal class DataSources
        {
            #region Internal Structures
            internal class DataTables
            {
            }

            internal class DbDataSources
            {

            }

            internal class UserDataSources
            {

            }
            #endregion
        }
        #endregion
        #endregion
        #region ChooseFromLists

        public struct ChooseFromLists
        {
            /// <summary>
            /// Id of the choose-from-list; it must equal the list id defined in the form layout.
            /// </summary>
            public static string GroupCFL = "CFL_1";
        }

        #endregion
    }
}
