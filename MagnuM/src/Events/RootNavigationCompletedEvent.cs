/*
 * Event without a payload, signalling that root navigation has finished.
 */
using Prism.Events;

namespace MagnuM.Events
{
	public sealed class RootNavigationCompletedEvent : PubSubEvent
	{
	}
}
