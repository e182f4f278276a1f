// Namespaces that `using` lines of the game name and that hold nothing it calls.
namespace ConfigCard { }
namespace DG.DOTweenUtility { }
namespace DalveTec.Cmd { }
namespace DalveTec.Common.Events { }
namespace DalveTec.DataComponent { }
namespace DalveTec.DataTable { }
namespace DalveTec.GamePlay.UI { }
namespace DalveTec.Google.Protobuf.Protocol { }
namespace DalveTec.Net { }
namespace DalveTec.Plot { }
namespace DalveTec.Res { }
namespace DalveTec.Scene { }
namespace DalveTec.Script { }
namespace DalveTec.Story.Score { }
namespace DalveTec.UI.Common.Dungeon { }
namespace DalveTec.UI.Common.Managers { }
namespace DalveTec.UI.Common.System { }
namespace DalveTec.UI.Effects { }
namespace DalveTec.UI.Home.MainCore { }
namespace DalveTec.UI.Login { }
namespace DalveTec.UI.Menu { }
namespace DalveTec.UI.MenuCommon { }
namespace DalveTec.UI.Role { }
namespace DalveTec.UI.Story { }
namespace DalveTec.Utilities { }
namespace GarviRio.Manager.Data { }
namespace PlayMaker { }
namespace Simplified { }
namespace TGame.UI { }
namespace UGuiTable { }
namespace Util { }
namespace WildestDramas.VParticlePlayer { }
namespace cfg { }

namespace DalveTec
{
    /// <summary>Named by `using static` lines; nothing of it is used.</summary>
    public static class UIUtility { }
}
