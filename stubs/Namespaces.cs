// The game imports these namespaces of Unity and of its libraries but uses nothing of them; one internal marker
// in each makes the import resolve.
namespace UnityEngine.AI { internal static class ImportedNamespace { } }
namespace UnityEngine.XR { internal static class ImportedNamespace { } }
namespace UnityEngine.Windows { internal static class ImportedNamespace { } }
namespace UnityEngine.Rendering { internal static class ImportedNamespace { } }
namespace UnityEngine.Rendering.PostProcessing { internal static class ImportedNamespace { } }
namespace UnityEngine.Serialization { internal static class ImportedNamespace { } }
namespace UnityEngine.UI.Extensions { internal static class ImportedNamespace { } }
namespace DG.Tweening.Core { internal static class ImportedNamespace { } }
namespace DG.Tweening.Plugins { internal static class ImportedNamespace { } }
namespace LitJson { internal static class ImportedNamespace { } }
namespace Coffee.UIEffects { internal static class ImportedNamespace { } }
namespace SRDebugger { internal static class ImportedNamespace { } }
namespace MiniJSON { internal static class ImportedNamespace { } }
namespace BayatGames.SaveGameFree { internal static class ImportedNamespace { } }
namespace BehaviorDesigner.Runtime { internal static class ImportedNamespace { } }
namespace DigitalRuby.RainMaker { internal static class ImportedNamespace { } }
namespace DarkTonic.MasterAudio { internal static class ImportedNamespace { } }
namespace I2.Loc { internal static class ImportedNamespace { } }
namespace MoreMountains.NiceVibrations { internal static class ImportedNamespace { } }
namespace MoreMountains.Tools { internal static class ImportedNamespace { } }
namespace GameDataEditor { internal static class ImportedNamespace { } }
namespace BehaviorDesigner.Runtime.Tasks { internal static class ImportedNamespace { } }
