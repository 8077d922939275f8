using LanviRo.Model.Interfaces;
using Ninject.Core;
using Ninject.Core.Behavior;
using Ninject.Core.Binding;

namespace Solbenex.Components.Common {
	/// <summary>
	/// Module for the common dependencies of the LanviRo model.
	/// </summary>
	public class CommonModule : StandardModule {
		/// <summary>
		/// Binds the container and error log singleton instances.
		/// </summary>
		public override void Load() {
			// Singleton behavior makes every request for IContainer return the same Container
			// instance for the life of the kernel.
			Bind<IContainer>().To<Container>().Using<SingletonBehavior>();
			Bind<IErrorLog>().To<ErrorLogNinject>().Using<SingletonBehavior>();
		}
	}
}
