/*
 * Shows and edits the business partner relation lines that belong to one base line number. The
 * constructor tags unassigned or empty lines with that number, or adds one tagged line if none
 * qualify. New relations get the same number, and binding copies only the matching lines to the
 * data table after filling in CardName.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    public class BusinessPartnerRelationsThirdLevelModel<TUDOBean, TUDOChildBean> :
        BusinessPartnerRelationsModel<TUDOBean, TUDOChildBean>
        where TUDOBean : IUDOBean
        where TUDOChildBean : IBusinessPartnerRelationsThridLevel
    {
        /// <summary>
        /// Base line number used both to tag lines and to filter them when binding.
        /// </summary>
        private readonly int _baseLineNum;
        
        public BusinessPartnerRelationsThirdLevelModel(Form parentForm, ObjectTypes objectType, TUDOChildBean lines, int baseLineNum) : base(parentForm, objectType, lines)
        {
            _baseLineNum = baseLineNum;
            var foundLine = false;
            // A line counts as unassigned when its U_BaseLineNum is 0 or it is not filled. If
            // every line is filled and carries another number, foundLine stays false and a new
            // tagged line is added.
            Lines.Where(item => item.U_BaseLineNum == 0 || !item.IsRowFilled()).ToList().ForEach(item =>
            {
                item.U_BaseLineNum = _baseLineNum;
                foundLine = true;
            });
            if (!foundLine)
            {
                Lines.Add();
                Lines.Last().U_BaseLineNum = _baseLineNum;
            }
        }

        protected override void CreateBusinessPartnerRelation()
        {
            // The base call creates the row, and tagging the current child afterwards lets it pass
            // the filter in BindDataTable.
            base.CreateBusinessPartnerRelation();
            ((object)Lines.CurrentChild as IBusinessPartnerRelationsThridLevel).U_BaseLineNum = _baseLineNum;
        }

        protected override void BindDataTable()
        {
            // CardName is looked up in OCRD by U_CardCode for every line, including lines of other
            // base line numbers.
            foreach (var row in Lines.Cast<IBusinessPartnerRelations>())
            {
                ((object)row as ChildBeans).FieldDictionary["CardName"].Value = MasterDataHelper.GetMasterDataSingleValue("", "OCRD", "CardName", "CardCode", row.U_CardCode);
            }
            DataTable.CopyToDataTable(Lines.Where(item => item.U_BaseLineNum == _baseLineNum));
        }
    }
}
