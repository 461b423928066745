using System;

namespace ZalviRen.VLP.Models
{
    public class UserAction
    {
        /// <summary>
        /// Some action id.
        /// </summary>
        public string Action { get; set; }
        /// <summary>
        /// Access level or permission - can be anything from "deny", "view", "edit", "delete", "*" to 
        /// admin.
        /// </summary>
        public string Access { get; set; }

        public UserAction() { }
        /// <summary>
        /// Both values are stored as given, with no check on their content.
        /// </summary>
        public UserAction(string action, string access)
        {
            Action = action;
            Access = access;
        }
    }
}
