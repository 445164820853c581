/*
 * Holds two strings named like the Antecedent and Dependent references of a WMI association,
 * matching the System.Management import.
 */
using System;
using System.Management;


using HidSharp;
using HidSharp.Reports.Input;
using GameControllerService.Config;
using GameControllerService.DataManager;
using LibCommon.LogManager;
using LibCommon.Model;
using LibCommon.Constant;
using System.Security.Cryptography;

namespace GameControllerService.Service
{
    public struct USBControllerDevice
    {
        public String Antecedent;
        public String Dependent;
    }
}
