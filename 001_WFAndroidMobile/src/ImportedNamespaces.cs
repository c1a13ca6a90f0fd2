// Namespaces that the app's files import but use nothing of; declared empty so the imports resolve.
namespace WFAndroidMobile.Models { }
namespace WFCoreLib.DataModels.Connection { }
namespace WFCoreLib.DataModels.Servers { }
namespace WFCoreLib.DataModels.Views { }
namespace WFCoreLib.DataModels.Workflow.Commands { }
namespace WFCoreLib.DataModels.Workflow.Queries { }
namespace WFCoreLib.Forms { }
namespace WFCoreLib.Helpers { }
namespace WFCoreLib.Interfaces { }
namespace WFCoreLib.OfflineData { }
namespace WFCoreLib.Services { }
namespace WFCoreLib.ViewModels.Workflow { }
