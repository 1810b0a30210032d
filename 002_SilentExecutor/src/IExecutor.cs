/*
 * Contract for a runner whose Execute returns an integer exit code.
 */
namespace SilentExecutor
{
    public interface IExecutor
    {
        int Execute();
    }
}
