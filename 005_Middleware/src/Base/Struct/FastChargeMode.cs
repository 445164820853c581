namespace Middleware.Base.Struct
{
    /// <summary>
    /// Values may be stored or sent, so existing numbers should stay fixed.
    /// </summary>
    public enum FastChargeMode
    {
        UNDEFINED = 0,  //!< Undefined mode
        NONE = 1,       //!< Unsupported
        QC = 2,       //!< Qualcomm´s fast charge
        PD = 3,       //!< USB power delivery
    }
}
