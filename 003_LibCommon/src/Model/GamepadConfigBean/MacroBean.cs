/*
 * Two parallel macro shapes: MacroBean with OneMacroBean and MacroActionBean, and the GP variant
 * with OneMacroBeanGP and MacroActionBeanGP. Each top-level bean keeps a list of offsets, a count
 * and a list of macros. Each macro keeps a button, count fields, a type or trigger type and a list
 * of timed button-state steps.
 */
using System.Collections.Generic;

namespace LibCommon.Model.GamepadConfigBean
{
    public class MacroBean
    {
        private List<int> listOffset = new List<int>();
        public List<int> ListOffset
        {
            get { return listOffset; }
            set { listOffset = value; }
        }

        /// <summary>
        /// Nums is stored separately and is not kept in step with ListMacro.Count.
        /// </summary>
        public int Nums { get; set; }
        private List<OneMacroBean> listMacro = new List<OneMacroBean>();
        public List<OneMacroBean> ListMacro
        {
            get { return listMacro; }
            set { listMacro = value; }
        }
    }

    public class OneMacroBean
    {
        public int Btn { get; set; }

        public int Count_l { get; set; }

        public int Count_h { get; set; }

        public int Type { get; set; }

        /// <summary>
        /// ListStep starts null, so code adding steps must create the list first.
        /// </summary>
        public List<MacroActionBean> ListStep { get; set; }
    }

    public class MacroActionBean
    {
        public int Time_l { get; set; }

        public int Time_h { get; set; }

        public int Btn { get; set; }

        public int State { get; set; }
    }
    

    public class MacroGPBean
    {
        private List<int> listOffset = new List<int>();
        /// <summary>
        /// 支持循环的宏 按键ID，最大16个
        /// </summary>
        public List<int> ListOffset
        {
            get { return listOffset; }
            set { listOffset = value; }
        }

        public int Nums { get; set; }
        private List<OneMacroBeanGP> listMacro = new List<OneMacroBeanGP>();
        public List<OneMacroBeanGP> ListMacro
        {
            get { return listMacro; }
            set { listMacro = value; }
        }

        /// <summary>
        /// Cycle starts as an empty list and, like ListOffset, is never null unless replaced.
        /// </summary>
        public List<int> Cycle { get; set; } = new List<int>();
    }

    public class OneMacroBeanGP
    {
        public int Btn { get; set; }

        /// <summary>
        /// The GP variant stores its count fields as bytes, 0 to 255 each, while OneMacroBean uses
        /// int.
        /// </summary>
        public byte Count_l { get; set; }

        public byte Count_h { get; set; }

        public int TriggerType { get; set; }

        /// <summary>
        /// 循环间隔时间
        /// </summary>
        public int CycleInterval { get; set; }


        public List<MacroActionBeanGP> ListStep { get; set; }
    }

    public class MacroActionBeanGP
    {
        /// <summary>
        /// 触发时间
        /// </summary>
        public int TriggerTime { get; set; }

        public int Btn { get; set; }

        public int State { get; set; }
    }
}
