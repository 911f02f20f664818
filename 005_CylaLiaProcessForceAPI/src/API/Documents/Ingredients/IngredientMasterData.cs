/*
 * Maps ingredient master data onto DORBEFEN_OIMD, with four child tables: allergens (IMD1),
 * classifications (IMD2), certificates (IMD3) and specifications (IMD4). The constructor registers
 * each child collection with the base bean under its name. Computed members read other tables on
 * every access: a certificate line's business-partner name, and the ingredient's category, which
 * is looked up through U_Category. A partial Allergen class in the same file adds lookup by
 * allergen code. Those queries name tables with an "@" prefix that TableName leaves off.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    [UDOObject(ObjectTypes.IngredientMasterData, ObjectTypes.ocIngredientMasterData, ObjectTypes.otIngredientMasterData, ObjectTypes.DORBEFEN_IDTIMD, ObjectTypes.ProcessForceIngredient)]
    public partial class IngredientMasterData : UDOBean, IIngredientMasterData
    {
        /// <summary>
        /// Each child field is assigned once in the constructor and returned unchanged by its
        /// interface property.
        /// </summary>
        private readonly IngredientMasterDataAllergens allergens;
        private readonly IngredientMasterDataClassifications classifications;
        private readonly IngredientMasterDataCertificates certificates;
        private readonly IngredientMasterDataSpecifications specifications;

        public IngredientMasterData(string token) : base(token)
        {
            // Every child gets this bean as its master. Child getters such as BusinessPartnerName
            // use that master's Token for their own queries.
            allergens = RegisterChild(new IngredientMasterDataAllergens(this), "Allergens");
            classifications = RegisterChild(new IngredientMasterDataClassifications(this), "Classifications");
            certificates = RegisterChild(new IngredientMasterDataCertificates(this), "Certificates");
            specifications = RegisterChild(new IngredientMasterDataSpecifications(this), "Specifications");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_IngredientMD"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIMD"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_AltCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Desc { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Holds the category's U_Code, not its Code key. IngredientCategory resolves it to a key,
        /// and IngredientTemplateIngredients.CategoryCode does the same.
        /// </summary>
        public string U_Category { get { return Get<string>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public IIngredientMasterDataAllergens Allergens
        {
            get { return allergens; }
        }

        public IIngredientMasterDataClassifications Classifications
        {
            get { return classifications; }
        }

        public IIngredientMasterDataCertificates Certificates
        {
            get { return certificates; }
        }

        public IIngredientMasterDataSpecifications Specifications
        {
            get { return specifications; }
        }
    }

    public class IngredientMasterDataAllergens : ChildBeans<IIngredientMasterDataAllergens>, IIngredientMasterDataAllergens
    {
        public IngredientMasterDataAllergens(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IMD1"; }
        }

        /// <summary>
        /// U_AlgCode holds the allergen's U_Code, the value that Allergen.GetByAlgCode takes.
        /// </summary>
        public string U_AlgCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class IngredientMasterDataClassifications : ChildBeans<IIngredientMasterDataClassifications>, IIngredientMasterDataClassifications
    {
        public IngredientMasterDataClassifications(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IMD2"; }
        }

        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class IngredientMasterDataCertificates : ChildBeans<IIngredientMasterDataCertificates>, IIngredientMasterDataCertificates
    {
        public IngredientMasterDataCertificates(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IMD3"; }
        }

        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CertNum { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_CertDate { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// Typed as the status enum. Its DatabaseValue attributes map NotSet and NA to "NA",
        /// Pending to "P" and Approved to "A".
        /// </summary>
        public IngredientClasificationStatus U_Status { get { return Get<IngredientClasificationStatus>(); } set { Set(value); } }
        public DateTime U_StatDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Attachment { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Reads the "LineId" column by name, unlike the other accessors, which pass no column. It
        /// is visible only through the interface and has no setter.
        /// </summary>
        int IIngredientMasterDataCertificates.U_LineNum { get { return Get<int>("LineId"); } }
        /// <summary>
        /// Looks up CardName in the business-partner table OCRD by CardCode = U_BPCode, using the
        /// master bean's Token. The query runs on every read and is not cached.
        /// </summary>
        public string BusinessPartnerName { get { return CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataSingleValue(MasterBean.Token, "OCRD", "CardName", "CardCode", U_BPCode); } }
    }

    public class IngredientMasterDataSpecifications : ChildBeans<IIngredientMasterDataSpecifications>, IIngredientMasterDataSpecifications
    {
        public IngredientMasterDataSpecifications(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IMD4"; }
        }

        public string U_BPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_SpecNum { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_SpecDate { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// Unlike the certificate lines, the specification status is a plain string with no enum
        /// mapping.
        /// </summary>
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_StatDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Attachment { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    public partial interface IIngredientMasterData
    {
        /// <summary>The ingredient's category (the category whose U_Code is U_Category), read when asked.</summary>
        IIngredientCategory IngredientCategory { get; }
    }

    public partial class IngredientMasterData
    {
        public IIngredientCategory IngredientCategory
        {
            get
            {
                // A new category object is built on every read. The caller gets a separate
                // instance each time, never a shared or cached one.
                var category = new IngredientCategory(Token);
                // Asks the category table for the Code of the row whose U_Code equals this
                // ingredient's U_Category.
                string code = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + category.TableName, "Code", "U_Code", U_Category);
                // With no matching category, GetByKey is skipped and the unloaded category object
                // is returned, not null. Callers must check its fields, for example an empty Code.
                if (!string.IsNullOrEmpty(code))
                {
                    category.GetByKey(code);
                }
                return category;
            }
        }
    }

    public partial interface IAllergen
    {
        /// <summary>Reads the allergen whose U_Code is the allergen code given (an ingredient's or item's U_AlgCode); 0 when found.</summary>
        int GetByAlgCode(string algCode);
    }

    public partial class Allergen
    {
        public int GetByAlgCode(string algCode)
        {
            // Converts the allergen code into the table's Code key, which GetByKey needs.
            string code = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + TableName, "Code", "U_Code", algCode);
            // An unknown code returns -1 and sets ErrorDescription, without calling GetByKey.
            // Otherwise the method returns whatever GetByKey returns.
            if (string.IsNullOrEmpty(code))
            {
                ErrorDescription = string.Format("The allergen {0} does not exist.", algCode);
                return -1;
            }
            return GetByKey(code);
        }
    }
}
