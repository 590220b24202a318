/*
 * A single command contract whose Execute returns an untyped object.
 */
namespace Infinario.Commands
{
    internal interface Command
    {
        object Execute();
    }
}
