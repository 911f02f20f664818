using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2
{
    // Written from its caller, the QC test's right-click handler: the copy entry, and the business
    // partners related to the test result and item property lines (the test's tables DORBEFEN_QCT11 and
    // DORBEFEN_QCT10, as it names them; BaseLineNum: the line's U_LineNum), as the test protocol's.
    public partial interface IQualityControlTest2
    {
        IBusinessPartnerRelationsThridLevel TestResultBusinessPartnerRelations { get; }

        IBusinessPartnerRelationsThridLevel ItemPropertyBusinessPartnerRelations { get; }
    }

    public partial class QualityControlTest2
    {
        private readonly QualityControlTest2TestResultBusinessPartnerRelations testResultBusinessPartnerRelations;
        private readonly QualityControlTest2ItemPropertyBusinessPartnerRelations itemPropertyBusinessPartnerRelations;

        public IBusinessPartnerRelationsThridLevel TestResultBusinessPartnerRelations
        {
            get { return testResultBusinessPartnerRelations; }
        }

        public IBusinessPartnerRelationsThridLevel ItemPropertyBusinessPartnerRelations
        {
            get { return itemPropertyBusinessPartnerRelations; }
        }

        /// <summary>
        /// The test's copy entry: the test on the form is read with its lines, the form goes to add mode
        /// and gets the test back without its key and numbers (as the pool's copy entry).
        /// </summary>
        public static void DuplicateDocument(Form form)
        {
            UIUDOBean test = new QualityControlTest2(string.Empty);
            test.LoadFromForm(form, true);
            form.Mode = BoFormMode.fm_ADD_MODE;
            test.LoadToFormWithDuplicate(form);
        }
    }

    public class QualityControlTest2TestResultBusinessPartnerRelations : BusinessPartnerRelationsLines, IBusinessPartnerRelationsThridLevel
    {
        public QualityControlTest2TestResultBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT11"; }
        }

        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }

    public class QualityControlTest2ItemPropertyBusinessPartnerRelations : BusinessPartnerRelationsLines, IBusinessPartnerRelationsThridLevel
    {
        public QualityControlTest2ItemPropertyBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_QCT10"; }
        }

        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }
}
