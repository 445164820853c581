namespace Middleware.Base
{
    /// <summary>
    /// Zero means no device; keep the numbering stable.
    /// </summary>
    public enum TestBLEDeviceType
    {
        None = 0,  
        BS1 = 1,   
        BS2 = 2,   
        BS2Pro = 3, 
        BS2ProIP = 4, 
    }
}
