namespace CylaLia.ProcessForce.API.Enumerators
{
    public enum YesNoType
    {
        [DatabaseValue("Y")]
        Yes,
        [DatabaseValue("N")]
        No,
        // Other spellings the plant maintenance screens use for the same two values.
        [DatabaseValue("Y")]
        YES = Yes,
        [DatabaseValue("Y")]
        yes = Yes,
        [DatabaseValue("N")]
        NO = No,
        [DatabaseValue("Y")]
        ntYes = Yes,
        [DatabaseValue("N")]
        ntNo = No,
        [DatabaseValue("Y")]
        tYES = Yes,
        [DatabaseValue("N")]
        tNO = No,
        [DatabaseValue("Y")]
        ynYes = Yes,
        [DatabaseValue("N")]
        ynNo = No,
        [DatabaseValue("Y")]
        ynt_Yes = Yes,
        [DatabaseValue("N")]
        ynt_No = No,
        [DatabaseValue("N")]
        ytNo = No,
        [DatabaseValue("Y")]
        ytYes = Yes,
        // The operation binding screen's spelling.
        [DatabaseValue("Y")]
        yntYes = Yes,
        [DatabaseValue("N")]
        yntNo = No,
        // The resource screen's spelling.
        [DatabaseValue("Y")]
        YS = Yes,
        // The item master data screen's spelling.
        [DatabaseValue("Y")]
        DORBEFEN_Yes = Yes,
        [DatabaseValue("N")]
        DORBEFEN_No = No,
        // The test protocol screen's spelling.
        [DatabaseValue("Y")]
        ctYes = Yes,
        [DatabaseValue("N")]
        ctNo = No,
        // The QC test pool screen's spelling.
        [DatabaseValue("Y")]
        YNY_YES = Yes,
        // The spelling of the bill of materials' substitutes entries.
        [DatabaseValue("N")]
        yt_No = No,
    }
}
