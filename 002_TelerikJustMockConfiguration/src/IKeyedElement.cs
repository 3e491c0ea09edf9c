/*
 * Exposes one read-only key, typed as object, that implementing elements supply.
 */
using C = System.Configuration;

namespace Telerik.JustMock.Configuration
{
	public interface IKeyedElement
	{
		object Key { get; }
	}
}
