/*
 * Carries two request flags, load options and disconnect, both starting false.
 */
namespace Middleware.ProductTest
{
    public class ProductTestCmd
    {
        public bool LoadOption {get;set;}
        public bool Disconnect {get;set;}
        public ProductTestCmd()
        {
            LoadOption=false;
            Disconnect=false;
        }

    }
}
