/*
 * Event carrying the DateTime of a selected track day.
 */
using System;
using Prism.Events;

namespace MagnuM.Events
{
	public class TrackDaySelectedEvent : PubSubEvent<DateTime>
	{
	}
}
