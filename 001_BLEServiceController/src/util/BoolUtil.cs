/*
 * Extension that treats only byte value 1 as true; 0, 2 and every other value give false.
 */
using Middleware.Base;

namespace BLEServiceController.util
{
    public static class BoolUtil
    {
        public static bool ToBool(this byte src)
        {
            return src == 1 ? true : false;
        }
    }
}
