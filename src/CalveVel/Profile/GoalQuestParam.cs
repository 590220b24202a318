/*
 * Plain data holder for a quest goal: icon name, info text, button type and required reward
 * resource.
 */
using BubbleBirds5.Controller.Shop;

namespace CalveVel.Profile
{
    public class GoalQuestParam
    {
        public string GoalIconName = string.Empty;
        public string GoalInfo = string.Empty;
        public RequiredQuestBtnType ButtonType;
        public  TypeReward RequiredResource ;
    }
}
