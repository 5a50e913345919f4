/*
 * Event without a payload, published when the user logs out.
 */
using Prism.Events;

namespace MagnuM.Events
{
	public sealed class LogoutPerformedEvent : PubSubEvent { }
}
