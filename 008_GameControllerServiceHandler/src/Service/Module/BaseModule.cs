/*
 * Declares an empty base class with no members or behavior.
 */
namespace GameController.ServiceHandler.Service.Module
{
    public class BaseModule
    {

    }
}
