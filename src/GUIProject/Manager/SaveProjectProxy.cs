/*
 * Asks once whether to save an edited project and keeps the answer in a static field shared by all
 * instances until Reset clears it.
 */
using SolriTor.Operation;
using System.Windows;

namespace SolriTor.GUIProject.Manager
{
    public class SaveProjectProxy : ISaveProjectProxy
    {
        private static UserAction action;

        public void Reset()
        {
            action = UserAction.Unknown;
        }

        /// <summary>
        /// do judge and save project
        /// </summary>
        /// <returns>the user's choice</returns>
        public UserAction DoCheckAndSave()
        {
            // The prompt appears when there are edits and no answer yet, or again after a Cancel.
            // A stored Yes or No is returned on later calls without asking, until Reset is called.
            if ((RecordEditState.Instance.IsEditted && action == UserAction.Unknown)
                || action == UserAction.Cancel)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show("Do you want to save the project?", "Information", MessageBoxButton.YesNoCancel, MessageBoxImage.Information);
                if (result == MessageBoxResult.Yes)
                {
                    action = UserAction.Yes;
                    return action;
                }
                if (result == MessageBoxResult.Cancel)
                {
                    action = UserAction.Cancel;
                    return action;
                }
                action = UserAction.No;
            }
            return action;
        }
    }
}
