using Xunit;

namespace MagnuM.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoginWithTheRightPinOpensTheDashboard()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            world.See("== RootView");
        }
    }
}
