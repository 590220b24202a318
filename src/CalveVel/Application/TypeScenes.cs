/*
 * Lists the scene kinds; none has value zero, so default(TypeScenes) is none.
 */
using UnityEngine;

namespace CalveVel.Application
{
    public enum TypeScenes
    {
        none,
        menu,
        game,
        metaGame,
        space,
        bonusLocation
    }
}
