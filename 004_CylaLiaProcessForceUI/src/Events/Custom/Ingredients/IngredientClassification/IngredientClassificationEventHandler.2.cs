/*
 * Handles the classification-type field on the ingredient classification form. When the user picks
 * an entry from the classification type choose-from-list, its code is copied into the header
 * record. When the user presses the link button, the stored code is looked up and the matching
 * classification type master data form is opened.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using SAP = SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    /// <summary>
    /// Handles item events only for the classification form, DORBEFEN_IgdClass.
    /// </summary>
    [EnableEvent(ObjectType)]
    internal class IngredientClassificationEventHandler : ApplicationItemEvent
    {
        private const string ObjectType = "DORBEFEN_IgdClass";
        private const string CFL_CLASSIFICATION_TYPE = "CFL_IGDClassTpe";
        private const string LNK_CLASSIFICATION_TYPE = "lnkClsTpe";
        private const string DBTABLE_INGREDIENTS_CLASSIFICATION_CODE = "@DORBEFEN_OICS";
        private const string DBTABLE_INGREDIENTS_CLASSIFICATION_TYPE_CODE = "@DORBEFEN_OICT";
        private const string FORM_INGREDIENTS_CLASSIFICATION_TYPE_CODE = "DORBEFEN_IDTCTE";

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == ObjectType;
        }

        /// <summary>
        /// Ignores events from any other choose-from-list on the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == CFL_CLASSIFICATION_TYPE)
            {
                SAPbouiCOM.DataTable dt = itemEvent.CFL_Event.SelectedObjects;
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first selected row is used; further selections are ignored.
                    string code = dt.GetValue("U_Code", 0).ToString();
                    if (!string.IsNullOrEmpty(code))
                    {
                        // Writes the code into U_ClassType on row 0 of the header data source. An
                        // empty code leaves the field unchanged.
                        itemEvent.CurrentForm.DataSources.DBDataSources.Item(DBTABLE_INGREDIENTS_CLASSIFICATION_CODE).SetValue("U_ClassType", 0, code);
                    }

                }
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == LNK_CLASSIFICATION_TYPE)
            {
                // Reads the code saved by OnChooseFromListAfter. An empty value opens nothing.
                string classificationCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item(DBTABLE_INGREDIENTS_CLASSIFICATION_CODE).GetValue("U_ClassType", 0);
                if (!string.IsNullOrEmpty(classificationCode))
                {
                    // The code is trimmed and matched against U_Code in the classification type
                    // table to find the master data code passed to the form opener.
                    var id = MasterDataHelper.GetMasterDataCode(string.Empty, DBTABLE_INGREDIENTS_CLASSIFICATION_TYPE_CODE, "U_Code", classificationCode.Trim());
                    FormOpener.OpenMasterDataForm(FORM_INGREDIENTS_CLASSIFICATION_TYPE_CODE, id, ObjectTypes.IngredientClassificationType, false);
                }
            }
        }
    }
}
