using Xunit;

namespace Game.Tests.Engine
{
    // The engine stand-in is static (one frame loop, one scene set): tests that step it or load scenes
    // join this collection, which runs alone, never beside another test.
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }
}
