/*
 * Declares an empty ProgressQuest class with no members.
 */
using UnityEngine;

namespace BubbleBirds5.Quest.Logic {
    public class ProgressQuest {
    }
}
