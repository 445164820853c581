/*
 * Lists the four motor level choices, each a BasicMotorDto pairing a numeric Id with a localized
 * name, in the order low, mid, high, close; the Ids are not ascending, so list position and Id
 * differ.
 */
using System.Collections.Generic;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Model.UI;

namespace TorsaRa.Common.Constant.GamePadConfig
{
    public static class BasicMotor
    {
        /// <summary>
        /// The Name strings are read once when the type initializes, so the list keeps the text of
        /// that moment.
        /// </summary>
        public static List<BasicMotorDto> TypeList = new List<BasicMotorDto>
        {
            new BasicMotorDto
            {
                Id = 242,
                Name = StrResources.Home_Basic_Common_Motor_Leve_Low
            },
            new BasicMotorDto
            {
                Id = 0,
                Name = StrResources.Home_Basic_Common_Motor_Leve_Mid
            },
            new BasicMotorDto
            {
                Id = 243,
                Name = StrResources.Home_Basic_Common_Motor_Leve_High
            },
            new BasicMotorDto
            {
                Id = 241,
                Name = StrResources.Home_Basic_Common_Motor_Leve_Close
            }
        };
    }
}
