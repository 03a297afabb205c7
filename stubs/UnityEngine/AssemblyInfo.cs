// The stand-in assemblies that extend the stand-in player reach its internals.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Unity.TextMeshPro")]
[assembly: InternalsVisibleTo("DOTween")]
[assembly: InternalsVisibleTo("UnifiedIO")]
