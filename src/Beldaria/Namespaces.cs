// Namespaces that the game only imports; nothing is declared in them.
namespace Beldaria.Serialization
{
}

namespace Beldaria.Utility.Extensions
{
}

namespace Beldaria.Plugins.EngineExtensions
{
}

namespace Beldaria.Beldaria_Plugins.TweeningSystem._Core.Tweens
{
}
