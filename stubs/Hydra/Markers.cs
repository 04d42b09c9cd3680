// Stand-in for the game-server SDK (AgoraGames.Hydra): namespaces that the game's files import
// without using anything from them.
namespace AgoraGames.Hydra.Exceptions { internal static class Marker { } }
namespace AgoraGames.Hydra.Resources { internal static class Marker { } }
namespace AgoraGames.Hydra.Parameters { internal static class Marker { } }
namespace AgoraGames.Hydra.Core.Net { internal static class Marker { } }
