/*
 * Maps daily-value master data onto DORBEFEN_OIDV, with its ingredient lines in the child table
 * DORBEFEN_IDV1. The constructor registers the child collection with the base bean, and the
 * Ingredients property hands out that same instance. Clone resets only the two keys so that a
 * loaded record can be added again under new keys.
 */
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    [UDOObject(ObjectTypes.IngredientDailyValue, ObjectTypes.IngredientDailyValueMasterData, ObjectTypes.UDO_IngredientDailyValueMasterData, ObjectTypes.udoIdgDV, ObjectTypes.DORBEFEN_IDGDV)]
    public class IngredientDailyValueMasterData : UDOBean, IIngredientDailyValueMasterData
    {
        private readonly IngredientDailyValueMasterDataIngredients ingredients;

        public IngredientDailyValueMasterData(string token) : base(token)
        {
            // The child is created with this bean as its master and registered under
            // "Ingredients". It is kept in a readonly field, so every read of Ingredients returns
            // the one registered object.
            ingredients = RegisterChild(new IngredientDailyValueMasterDataIngredients(this), "Ingredients");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_IgdDailyValue"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIDV"; }
        }

        /// <summary>Turns the loaded record into a new one: its lines and values stay, its keys (Code and the
        /// unique daily-value code) are emptied so that it is added as another record.</summary>
        public void Clone()
        {
            Code = string.Empty;
            U_Code = string.Empty;
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public IIngredientDailyValueMasterDataIngredients Ingredients
        {
            get { return ingredients; }
        }
    }

    /// <summary>
    /// One object stands for all lines of DORBEFEN_IDV1. Its property accessors act on whichever
    /// line the ChildBeans base currently points at.
    /// </summary>
    public class IngredientDailyValueMasterDataIngredients : ChildBeans<IIngredientDailyValueMasterDataIngredients>, IIngredientDailyValueMasterDataIngredients
    {
        public IngredientDailyValueMasterDataIngredients(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDV1"; }
        }

        /// <summary>
        /// U_IdgCode holds an ingredient code as text. No lookup against ingredient master data is
        /// made here.
        /// </summary>
        public string U_IdgCode { get { return Get<string>(); } set { Set(value); } }
        public double U_DailyValue { get { return Get<double>(); } set { Set(value); } }
        public string U_Uom { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
