// Stands in for Ninject 1.x (not served on NuGet): a condition a binding's Only(...) attaches, tested
// against the request's context.
namespace Ninject.Core.Conditions
{
    public interface ICondition<T>
    {
        bool Matches(T value);
    }
}
