/*
 * State-pattern skeleton: a switcher holds ModeState objects keyed by an enum and hands SwitchTo
 * to the current state, and each state keeps a reference to its switcher.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Metadata.Ecma335;
using System.Runtime;


namespace BLEServiceController.Algorithm
{
    public abstract class ModeSwitcher<T> : Dictionary<T, ModeState<T>> where T : System.Enum
    {
        internal ModeState<T> currentMode = null;

        public ModeSwitcher()
        {

        }

        public void SwitchTo(T mode)
        {
            // currentMode starts null, so a subclass must set it before the first call.
            currentMode.SwitchTo(mode);
        }
    }

    public abstract class ModeState<T> where T : System.Enum
    {
        protected ModeSwitcher<T> switcher = null;

        public abstract T Type();

        public abstract void SwitchTo(T mode);

        public ModeState(ModeSwitcher<T> s)
        {
            this.switcher = s;
        }

    }
}
