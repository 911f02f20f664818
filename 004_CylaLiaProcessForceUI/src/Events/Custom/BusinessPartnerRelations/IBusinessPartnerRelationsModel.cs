/*
 * Operations on business partner relation rows. Initialize takes optional column lists that
 * default to null and returns a string, while update and delete address a row by its int index.
 */
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    public interface IBusinessPartnerRelationsModel
    {
        string Initialize(List<string> udfMap = null, List<string> hideColumns = null);
        void Update();
        void AddBusinessPartnerRelation();
        void UpdateBusinessPartnerRelation(int row, List<string> cardCodes);
        void DeleteBusinessPartnerRelation(int row);
        void ValidateBusinessPartnerRelations();
    }
}
