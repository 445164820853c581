using System;
using System.Collections.Generic;

namespace TorsaRa.Common.Model.ConfigBean
{
    /// <summary>
    /// Nums is stored separately and is not kept in step with ListMacro.Count here. Both lists stay
    /// null until they are assigned.
    /// </summary>
    public class MacroBean
    {
        public int Nums { get; set; }

        public List<int> ListOffset { get; set; }

        public List<OneMacroBean> ListMacro { get; set; }
    }

    public class OneMacroBean
    {
        public int Btn { get; set; }

        public int Count_l { get; set; }

        public int Count_h { get; set; }

        /*
         0,单击
         1,持续点击
         2,自动月牙
         3,自动脉冲
         4,循环
        */
        public int Type { get; set; }

        /// <summary>
        /// Null until it is assigned. Steps are kept in list order.
        /// </summary>
        public List<MacroActionBean> ListStep { get; set; }
    }

    public class MacroActionBean
    {
        public int Time_l { get; set; }

        public int Time_h { get; set; }

        //btn参数
        /*
         0标准按钮
         1xbox
         2PS
         3键盘4摇杆
         4云存谚手机模式
         5xbox转pc
         6PS转pc
         7multi模式

         */
        public int Btn { get; set; }

        //State参数
        /*
        
        0普通开状态（点下去,松开）
        1普通状态：松开
        2位二进制加法：
                     0x01 指定键
                     0x10 指定摇杆
                     0x11 指定键+摇杆
        
         */
        public int State { get; set; }
    }
}
