// Namespaces that scripts name in usings but that hold nothing the game uses.
namespace GameLib.ProtocolGen { }
namespace WXWelvaBex { }
namespace Common.GameCore.Events { }
namespace GameMain { }
namespace StandardAssets.Hotfix.Utilities { }
namespace UI { }
namespace UGUI { }
