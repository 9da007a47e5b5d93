// Stand-in for NaughtyAttributes, Battlehub's progress bar and utilities, and geometry3Sharp (G3): src/ only imports their namespaces.
namespace NaughtyAttributes { internal static class Namespace { } }
namespace BattlehubsProgressBar { internal static class Namespace { } }
namespace Battlehub.Utils { internal static class Namespace { } }
namespace G3 { internal static class Namespace { } }
