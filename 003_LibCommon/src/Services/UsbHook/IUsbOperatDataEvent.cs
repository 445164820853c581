/*
 * Lets a USB component publish raw byte data to subscribers through one event.
 */
using System;

namespace LibCommon.Services.UsbHook
{
    public interface IUsbOperatDataEvent
    {
        event EventHandler<byte[]> OnUsbOperatData;
    }
}
