using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    [UDOObject(ObjectTypes.ItemIngredientData, ObjectTypes.IgdData)]
    public partial class ItemIngredientData : UDOBean, IItemIngredientData
    {
        private readonly ItemIngredientDataIngredients ingredients;
        private readonly ItemIngredientDataNutrients nutrients;
        private readonly ItemIngredientDataAllergens allergens;
        private readonly ItemIngredientDataClassifications classifications;
        private readonly ItemIngredientDataCertificates certificates;
        private readonly ItemIngredientDataSpecifications specifications;

        public ItemIngredientData(string token) : base(token)
        {
            ingredients = RegisterChild(new ItemIngredientDataIngredients(this), "Ingredients");
            nutrients = RegisterChild(new ItemIngredientDataNutrients(this), "Nutrients");
            allergens = RegisterChild(new ItemIngredientDataAllergens(this), "Allergens");
            classifications = RegisterChild(new ItemIngredientDataClassifications(this), "Classifications");
            certificates = RegisterChild(new ItemIngredientDataCertificates(this), "Certificates");
            specifications = RegisterChild(new ItemIngredientDataSpecifications(this), "Specifications");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ItmIgdData"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIID"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Desc { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_IgdTmpl { get { return Get<string>(); } set { Set(value); } }
        public string U_Category { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public IItemIngredientDataIngredients Ingredients
        {
            get { return ingredients; }
        }

        public IItemIngredientDataNutrients Nutrients
        {
            get { return nutrients; }
        }

        public IItemIngredientDataAllergens Allergens
        {
            get { return allergens; }
        }

        public IItemIngredientDataClassifications Classifications
        {
            get { return classifications; }
        }

        public IItemIngredientDataCertificates Certificates
        {
            get { return certificates; }
        }

        public IItemIngredientDataSpecifications Specifications
        {
            get { return specifications; }
        }
    }

    public class ItemIngredientDataIngredients : ChildBeans<IItemIngredientDataIngredients>, IItemIngredientDataIngredients
    {
        public ItemIngredientDataIngredients(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID1"; }
        }

        public string U_IgdCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Condition { get { return Get<string>(); } set { Set(value); } }
        public double U_Value { get { return Get<double>(); } set { Set(value); } }
    }

    public class ItemIngredientDataNutrients : ChildBeans<IItemIngredientDataNutrients>, IItemIngredientDataNutrients
    {
        public ItemIngredientDataNutrients(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID2"; }
        }

        public string U_NutCode { get { return Get<string>(); } set { Set(value); } }
        public double U_Value { get { return Get<double>(); } set { Set(value); } }
    }

    public class ItemIngredientDataAllergens : ChildBeans<IItemIngredientDataAllergens>, IItemIngredientDataAllergens
    {
        public ItemIngredientDataAllergens(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID3"; }
        }

        public string U_AlgCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemIngredientDataClassifications : ChildBeans<IItemIngredientDataClassifications>, IItemIngredientDataClassifications
    {
        public ItemIngredientDataClassifications(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID4"; }
        }

        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemIngredientDataCertificates : ChildBeans<IItemIngredientDataCertificates>, IItemIngredientDataCertificates
    {
        public ItemIngredientDataCertificates(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID5"; }
        }

        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CertNum { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_CertDate { get { return Get<DateTime>(); } set { Set(value); } }
        public IngredientClasificationStatus U_Status { get { return Get<IngredientClasificationStatus>(); } set { Set(value); } }
        public DateTime U_StatDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Attachment { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
        int IItemIngredientDataCertificates.U_LineNum { get { return Get<int>("LineId"); } }
    }

    public class ItemIngredientDataSpecifications : ChildBeans<IItemIngredientDataSpecifications>, IItemIngredientDataSpecifications
    {
        public ItemIngredientDataSpecifications(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IID6"; }
        }

        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_StatDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Attachment { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
