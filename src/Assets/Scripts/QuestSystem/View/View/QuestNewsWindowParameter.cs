/*
 * Adds no members to DefaultWindowParam; it serves only as a distinct parameter type.
 */
using Assets.Scripts.Chests;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.View.Window;

namespace Assets.Scripts.QuestSystem.View.View
{
    public class QuestNewsWindowParameter : DefaultWindowParam
    {
    }
}
