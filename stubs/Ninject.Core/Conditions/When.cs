// Stands in for Ninject 1.x (not served on NuGet): the When.Context.Variable(name).EqualTo(value)
// builder of binding conditions, matched against the ContextVariable parameters of a request.
using Ninject.Core.Activation;
using Ninject.Core.Conditions;

namespace Ninject.Conditions
{
    public static class When
    {
        public static ContextConditionBuilder Context
        {
            get { return new ContextConditionBuilder(); }
        }
    }

    public sealed class ContextConditionBuilder
    {
        internal ContextConditionBuilder()
        {
        }

        public ContextVariableConditionBuilder Variable(string name)
        {
            return new ContextVariableConditionBuilder(name);
        }
    }

    public sealed class ContextVariableConditionBuilder
    {
        private readonly string name;

        internal ContextVariableConditionBuilder(string name)
        {
            this.name = name;
        }

        public ICondition<IContext> EqualTo(object value)
        {
            return new VariableEqualsCondition(name, value);
        }
    }

    internal sealed class VariableEqualsCondition : ICondition<IContext>
    {
        private readonly string name;
        private readonly object expected;

        public VariableEqualsCondition(string name, object expected)
        {
            this.name = name;
            this.expected = expected;
        }

        public bool Matches(IContext context)
        {
            object actual;
            return context.Parameters != null
                && context.Parameters.TryGetContextVariable(name, out actual)
                && Equals(actual, expected);
        }
    }
}
