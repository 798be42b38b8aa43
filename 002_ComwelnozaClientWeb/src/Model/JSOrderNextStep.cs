/*
 * Holds what a caller needs about the step an order moves to next: follow-ups, team users,
 * cooperators, the step name, an optional user, and whether that step ends the flow.
 */
using Com._welnoza.ClientWeb.Common;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Model
{
    public class JSOrderNextStep
    {
        public List<SimpleItemList> FollowUps { get; set; }
        public List<SimpleItemList> TeamUserIds { get; set; }
        public bool IsEndPoint { get; set; }
        public List<SimpleItemList> Cooperators { get; set; }
        public string StepName { get; set; }

        public string UserName { get; set; }

        public int? UserId { get; set; }

        /// <summary>
        /// FollowUps and TeamUserIds start empty, but Cooperators stays null until assigned, so
        /// check it before enumerating.
        /// </summary>
        public JSOrderNextStep()
        {
            FollowUps = new List<SimpleItemList>();
            TeamUserIds = new List<SimpleItemList>();
            IsEndPoint = false;
        }

    }
}
