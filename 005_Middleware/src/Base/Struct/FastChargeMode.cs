namespace Middleware.Base.Struct
{
    /// <summary>
    /// Values may be stored or sent, so existing numbers should stay fixed.
    /// </summary>
    public enum FastChargeMode
    {
        UNDEFINED = 0,  //!< Undefined mode
        NONE = 1,       //!< Unsupported
        Charge5v = NONE,
        CLASSIC = NONE,
        QC = 2,       //!< Qualcomm´s fast charge
        Charge9v = QC,
        SUPERCHARGE = QC,
        PD = 3,       //!< USB power delivery
        Charge20v = PD,
        SUPERCHARGE_MAX = PD,
    }
}
