namespace Middleware.Base
{
    /// <summary>
    /// Zero means no device; keep the numbering stable. Other parts' names for a value follow it,
    /// so ToString gives the first name (IntelligentThermalConfig is keyed by it).
    /// </summary>
    public enum TestBLEDeviceType
    {
        None = 0,  
        INVALID = None,
        BS1 = 1,   
        BS = BS1,
        BS2 = 2,   
        BS2Pro = 3, 
        BS2_Pro = BS2Pro,
        BSPro = BS2Pro,
        BS2ProIP = 4, 
        RM03 = BS2ProIP,
        // Product names that none of the values above stands for.
        Z2PlusCYQ = 5,
        BSMINI = 6,
        DOUSHA = 7,
        FLY_MICE = 8,
        JINDONG4 = 11,
        BS2_7Color = 12,
    }
}
