// Namespaces that files import but that hold nothing the code uses.
namespace MagnuM.Interfaces { }
namespace MagnuM.Extensions.Weak { }
namespace MagnuM.Extentions { }
namespace MagnuM.Services.UserData { }
namespace MagnuM.Services.SystemManager.Operations { }
namespace MagnuM.ViewModels.SupportingViewModels { }
namespace MagnuM.Domain.Tracker { }
