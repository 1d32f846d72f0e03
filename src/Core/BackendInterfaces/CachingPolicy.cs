/*
 * Lets a backend state, per artifact, how long its cached data stays valid, from never cached to
 * kept forever.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    public enum CachingKind
    {
        Never = 0,
        ForTime = 1,
        UntilRefresh = 2,
        Forever = 3,
        ForeverAndKeep = 4,
        None = Never,
        Parallel = UntilRefresh,
    }
    public interface CachingPolicy
    {
        CachingKind GetCachingKind(Artifact item);
    }
}
