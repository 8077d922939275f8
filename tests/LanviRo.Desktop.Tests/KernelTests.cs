/*
 * Builds the four modules the program loads, reads their bindings by reflection and asks the
 * shared kernel for every bound service through its generic Get overload that takes a parameter
 * collection. Arguments supplies defaults for constructor parameters the kernel cannot resolve.
 * Conditional bindings get the context variable their condition expects, so each binding is
 * reached. The staged start runs first, and the total binding count is fixed, so a binding added
 * or removed fails the test.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Forms.Tests;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;
using LanviRo.Publishing.Plugins;
using Ninject.Core;
using Ninject.Core.Parameters;
using Solbenex.Components.Common;
using Xunit;

namespace LanviRo.Desktop.Tests
{
    /// <summary>
    /// The kernel Program.Main builds hands out every type bound in its four modules.
    /// </summary>
    [Collection("Desktop")]
    public class KernelTests
    {
        private readonly DesktopFixture fixture;

        public KernelTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Kernel_ResolvesEveryBindingOfItsModules()
        {
            // After the start (its menu first: the library sidebar's controller sets its items).
            StartSteps.Started(fixture);
            // The generic definition of Get; MakeGenericMethod closes it over each service below.
            MethodInfo get = typeof(IKernel).GetMethod("Get", new[] { typeof(IParameterCollection) });
            // Load fills each module's bindings, which are then read through its private field.
            object[] bindings = new StandardModule[] { new PresentationModule(), new ModelModule(), new CommonModule(), new PublishingPluginModule() }
                .SelectMany(module => { module.Load(); return ((IEnumerable)JobSteps.Field(module, "bindings")).Cast<object>(); }).ToArray();
            // Every bound service type is known up front, so Arguments leaves alone the parameters
            // the kernel can build itself.
            Type[] services = bindings.Select(b => (Type)Property(b, "Service")).ToArray();
            foreach (object binding in bindings)
            {
                Type service = (Type)Property(binding, "Service");
                ParameterCollection parameters = Arguments((Type)Property(binding, "Implementation"), services);
                object condition = Property(binding, "Condition");
                // A conditional binding is matched only when the context variable the condition
                // names holds the value it expects.
                if (condition != null)
                    parameters.ContextVariable((string)JobSteps.Field(condition, "name"), JobSteps.Field(condition, "expected"));

                // Many services are controls, so they are built on the UI thread.
                object instance = fixture.OnUi(() => get.MakeGenericMethod(service).Invoke(fixture.Kernel, new object[] { parameters }));

                Assert.IsAssignableFrom(service, instance);
                // SendController hands the selector its view before using it, as its finalizer needs.
                FriendSelectorController selector = instance as FriendSelectorController;
                if (selector != null)
                    selector.FriendSelectorView = fixture.OnUi(() => fixture.Kernel.Get<IFriendSelector>());
            }
            // A fixed total, so adding or removing a binding changes the test's outcome.
            Assert.Equal(84, bindings.Length);
        }

        private static object Property(object target, string name)
        {
            return target.GetType().GetProperty(name).GetValue(target, null);
        }

        /// <summary>
        /// The values callers pass for constructor parameters the kernel can't build (flags,
        /// names, delegates, a device): here their defaults.
        /// </summary>
        private static ParameterCollection Arguments(Type implementation, Type[] services)
        {
            ParameterCollection parameters = With.Parameters;
            foreach (ParameterInfo parameter in implementation.GetConstructors().SelectMany(c => c.GetParameters()))
            {
                Type type = parameter.ParameterType;
                // A parameter gets a default only when no binding provides its type and it is a
                // value type, interface, string, delegate or System.Drawing type. Value types get
                // their zero value, strings string.Empty and the rest null. Parameters of every
                // constructor are covered.
                if (!services.Contains(type) && (type.IsValueType || type.IsInterface || type == typeof(string) || typeof(Delegate).IsAssignableFrom(type) || type.Namespace == "System.Drawing"))
                    parameters.ConstructorArgument(parameter.Name, type.IsValueType ? Activator.CreateInstance(type) : type == typeof(string) ? string.Empty : null);
            }
            return parameters;
        }
    }
}
