/*
 * Declares and implements the allergen master record, bound to UDO DORBEFEN_Allergen and table
 * DORBEFEN_OALG, with five header fields and no child lines. The interface and class are partial,
 * so further members may be declared beside these. Every field property here reads and writes
 * through the inherited Get and Set.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Ingredients
{
    /// <summary>Allergen (UDO DORBEFEN_Allergen, header DORBEFEN_OALG; fields as the database part declares them).</summary>
    public partial interface IAllergen : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Name { get; set; }
        string U_Remarks { get; set; }
    }

    [UDOObject(ObjectTypes.DORBEFEN_Allergen, ObjectTypes.Allergen, ObjectTypes.otAllergen)]
    public partial class Allergen : UDOBean, IAllergen
    {
        public Allergen(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Allergen"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OALG"; }
        }

        /// <summary>
        /// Code and Name are separate fields from U_Code and U_Name, so setting one pair leaves the
        /// other unchanged.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
