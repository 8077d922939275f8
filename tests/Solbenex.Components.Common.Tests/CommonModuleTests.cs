using LanviRo.Model.Interfaces;
using Ninject.Core;
using Solbenex.Components.Common;
using Xunit;

namespace Solbenex.Components.Common.Tests
{
	public class CommonModuleTests
	{
		[Fact]
		public void KernelHandsOutOneContainerAndOneErrorLog()
		{
			using (StandardKernel kernel = new StandardKernel(new CommonModule()))
			{
				IContainer container = kernel.Get<IContainer>();
				IErrorLog log = kernel.Get<IErrorLog>();

				Assert.Same(container, kernel.Get<IContainer>());
				Assert.Same(kernel, container.Kernel);
				Assert.IsType<ErrorLogNinject>(log);
				Assert.Same(log, kernel.Get<IErrorLog>());
			}
		}
	}
}
