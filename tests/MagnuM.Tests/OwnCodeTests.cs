using System;
using System.Threading.Tasks;
using MagnuM.Enums;
using MagnuM.Helpers;
using MagnuM.Services.SystemManager;
using MagnuM.Services.SystemModelSwitch;
using Xunit;

namespace MagnuM.Tests
{
    public class OwnCodeTests
    {
        /// <summary>
        /// The feature table knows every model the enum holds, and its groups agree with the model
        /// generations: the old MH8xx units speak the old API with percent-only sensors, the others the
        /// v2 API; the units with a GPS sensor table have the GPS feature; the two that cannot start
        /// the engine don't offer it.
        /// </summary>
        [Fact]
        public void EveryModelHasTheFeaturesOfItsGeneration()
        {
            var table = new SystemModelSwitchService();
            foreach (EModelSystem model in Enum.GetValues<EModelSystem>())
            {
                Assert.Equal(model.IsOldSystem(), table.GetIsModelFeature(model, EModelFeature.OnlyPercentSensors));
                Assert.Equal(!model.IsOldSystem(), table.GetIsModelFeature(model, EModelFeature.SystemApiV2));
                Assert.Equal(model.NewGpsSensorEnabled(), table.GetIsModelFeature(model, EModelFeature.GPS));
                Assert.False(model.CannotStartEngine() && table.GetIsModelFeature(model, EModelFeature.IsEngineTurnedOn), model.ToString());
            }
        }

        /// <summary>
        /// AlarmOn waits under its own name and the server's STATE with P completes it (long before
        /// the 20 s timeout); AlarmOff likewise with P cleared.
        /// </summary>
        [Fact]
        public void AlarmOnAndOffCompleteByTheirEcho()
        {
            using var world = new World();
            world.AddCarAndLogin(world.New);
            world.See("== RootView");
            var manager = world.Phone.OnUi(() => App.Resolve<ISystemManager>());

            foreach (var (command, alarm) in new[] { (ECarExecuteCommand.AlarmOn, true), (ECarExecuteCommand.AlarmOff, false) })
            {
                Task<AOResult> sent = world.Phone.OnUi(() => manager.ExecuteCommand(command));
                Assert.True(world.Phone.WaitUntil(() => sent.IsCompleted, 10000), $"{command} not confirmed");
                Assert.True(sent.Result.IsSuccess, command.ToString());
                Assert.Equal(alarm, world.Phone.OnUi(() => manager.AlarmOn));
            }
        }
    }
}
