/*
 * Checks that a RoutingConfigurationException thrown directly is caught by a RoutingException
 * handler and keeps the message and inner exception given to its constructor.
 */
using System;
using Magnum.Routing;
using Xunit;

namespace MagnuM.Tests
{
    public class RoutingTests
    {
        [Fact]
        public void ConfigurationExceptionIsCaughtAsRoutingExceptionWithMessageAndInner()
        {
            var inner = new ArgumentException("cars");
            RoutingException caught = null;

            try
            {
                throw new RoutingConfigurationException("No route for /cars", inner);
            }
            catch (RoutingException ex)
            {
                caught = ex;
            }

            // IsType checks the exact type, so the handler received the thrown object itself.
            Assert.IsType<RoutingConfigurationException>(caught);
            Assert.Equal("No route for /cars", caught.Message);
            Assert.Same(inner, caught.InnerException);
        }
    }
}
