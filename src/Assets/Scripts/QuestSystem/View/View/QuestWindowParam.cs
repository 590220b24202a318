/*
 * Declares a distinct DefaultWindowParam subtype with no members of its own.
 */
using Assets.Scripts.View.Window;

namespace Assets.Scripts.QuestSystem.View.View
{
    public class QuestWindowParam : DefaultWindowParam
    {
    }
}
