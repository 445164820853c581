/*
 * Declares delegate types for callbacks that hand back an int result, alone or together with a
 * second int, a string or an object. StrDelegateCallback carries only a string.
 */
using LibCommon.Model;

namespace LibCommon.Common.Delegate
{
    public delegate void IDelegateCallback(int result);
    public delegate void ISDelegateCallback(int result, string str);
    public delegate void IDelegateCallbackValueTwo(int result_0, int result_1);
    public delegate void IDelegateCallbackValueThreeObject(int result_0, int result_1, object result_2);
    public delegate void IDelegateCallbackValueTwoObject(int result_0, object result_1);
    public delegate void StrDelegateCallback(string result);
}
