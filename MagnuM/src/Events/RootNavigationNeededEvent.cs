/*
 * Event carrying a string, published when root navigation is required.
 */
using Prism.Events;

namespace MagnuM.Events
{
	public sealed class RootNavigationNeededEvent : PubSubEvent<string>
	{
	}
}
