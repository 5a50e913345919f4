// Stand-in for Prism namespaces the app only imports (Commands, Services, Logging, AppModel, Plugin.Popups).
namespace Prism.Commands
{
    internal class ImportOnly
    {
    }
}

namespace Prism.Services
{
    internal class ImportOnly
    {
    }
}

namespace Prism.Logging
{
    internal class ImportOnly
    {
    }
}

namespace Prism.AppModel
{
    internal class ImportOnly
    {
    }
}

namespace Prism.Plugin.Popups
{
    internal class ImportOnly
    {
    }
}
