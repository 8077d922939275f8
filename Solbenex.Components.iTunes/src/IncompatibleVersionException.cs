/*
 * Exception that always carries a fixed message about an incompatible installed iTunes version.
 */
using System;

namespace Solbenex.Components.iTunes
{
	public class IncompatibleVersionException : Exception
	{
		public IncompatibleVersionException() : base("Installed version of iTunes is incompatible.") {}
	};
}
