/*
 * Lists product test stages (package, PCBA, full device) and a test result status.
 */
namespace Middleware.ProductTest
{
    public enum ProductTestMode
    {
        PACKAGE = 0,
        PCBA = 1,
        FULL_DEVICE = 2
    }

    public enum TestResult
    {
        UNKONWN = 0,
        RUNNING = 1,
        PASS = 2,
        FAIL = 3
    }
}
