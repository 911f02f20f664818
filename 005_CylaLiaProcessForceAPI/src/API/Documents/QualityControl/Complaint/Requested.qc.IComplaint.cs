namespace CylaLia.ProcessForce.API.Documents.QualityControl.Complaint
{
    public partial interface IComplaint
    {
        // Shown beside the complaint's own fields (the screen's item handler sets them): the
        // business partner's and contact person's names, the item's name, the originator's and
        // owner's employee IDs and the chosen goods receipt's document number.
        string DS_BpName { get; set; }
        string DS_BpContactName { get; set; }
        string DS_ItemName { get; set; }
        string DS_OriginatorId { get; set; }
        string DS_OwnerId { get; set; }
        string DS_DocNum { get; set; }
    }
}
