/*
 * Any parameterless method that returns bool can be wrapped by this delegate.
 */
namespace LanviRo.Infrastructure
{
    public delegate bool StopExecuting();
}
