namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// The condition a quality test result or property value is checked with (codes as stored in
    /// the tests' expression fields).
    /// </summary>
    public enum ConditionType
    {
        [DatabaseValue("EQ")]
        ctEqual,
        [DatabaseValue("NE")]
        ctNotEqual,
        [DatabaseValue("GT")]
        ctGreaterThan,
        [DatabaseValue("GE")]
        ctGreaterThanOrEqual,
        [DatabaseValue("LT")]
        ctLessThan,
        [DatabaseValue("LE")]
        ctLessThanOrEqual,
        [DatabaseValue("BT")]
        ctBetween,
        /// <summary>The value is one of the property's reference codes.</summary>
        [DatabaseValue("IN")]
        CTIN,
        /// <summary>Any value passes.</summary>
        [DatabaseValue("AV")]
        AnyValue,
        /// <summary>The value is typed in by the tester.</summary>
        [DatabaseValue("EM")]
        isEnteredManually,
        /// <summary>A property row that asks for no particular value (the routing screen's new rows).</summary>
        [DatabaseValue("AV")]
        Optional = AnyValue,
        [DatabaseValue("EQ")]
        Equal = ctEqual,
        [DatabaseValue("EQ")]
        E = ctEqual,
        [DatabaseValue("BT")]
        Between = ctBetween,
        [DatabaseValue("EQ")]
        ValueExactly = ctEqual,
        // The codes themselves, as the operation binding screen names the conditions.
        [DatabaseValue("EQ")]
        EQ = ctEqual,
        [DatabaseValue("NE")]
        NE = ctNotEqual,
        [DatabaseValue("GT")]
        GT = ctGreaterThan,
        [DatabaseValue("GE")]
        GE = ctGreaterThanOrEqual,
        [DatabaseValue("LT")]
        LT = ctLessThan,
        [DatabaseValue("LE")]
        LE = ctLessThanOrEqual,
        [DatabaseValue("BT")]
        BT = ctBetween,
        /// <summary>A property line picked on the resource screen: no file names its code; stored as the code other screens give a picked property (EQ).</summary>
        [DatabaseValue("EQ")]
        Mathimatical = ctEqual,
    }
}
