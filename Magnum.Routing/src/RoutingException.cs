/*
 * Exception type for routing errors, with the standard constructors, including the protected one
 * that serialization uses to rebuild an instance.
 */
namespace Magnum.Routing
{
	using System;
	using System.Runtime.Serialization;


	[Serializable]
	public class RoutingException :
		Exception
	{
		public RoutingException()
		{
		}

		public RoutingException(string message) : base(message)
		{
		}

		public RoutingException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected RoutingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
