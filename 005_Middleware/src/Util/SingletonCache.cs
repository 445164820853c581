/*
 * An interface with a single string-returning method that each implementer must provide.
 */
namespace Middleware.Util
{
    public interface SingletonCache
    {
        /**
        * 配置文件名
        * */
        public string ConfigFileName();
    }
}
