/*
 * Defines an exception type derived from RoutingException that passes each of the usual exception
 * constructors straight to its base.
 */
namespace Magnum.Routing
{
	using System;
	using System.Runtime.Serialization;


	[Serializable]
	public class RoutingConfigurationException :
		RoutingException
	{
		public RoutingConfigurationException()
		{
		}

		public RoutingConfigurationException(string message) : base(message)
		{
		}

		public RoutingConfigurationException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Used by binary serialization to rebuild the exception from stored data, paired with the
		/// Serializable attribute above.
		/// </summary>
		protected RoutingConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
