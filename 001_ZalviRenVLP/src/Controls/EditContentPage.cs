/*
 * Base page for screens with an edit mode that is driven by one toolbar item whose label moves
 * between Edit, Cancel and Save. Subclasses report and switch the mode through the abstract
 * members. The click handler chooses to enable, cancel or save from the mode and the save flag,
 * and ChangeEditModeToSave turns the pending action into a save.
 */
using Xamarin.Forms;
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Controls
{
    public abstract class EditContentPage : JalrotraContentPage
    {
        private ToolbarItem editToolbarItem;
        private bool editToolbarItemAdded;
        /// <summary>
        /// True once ChangeEditModeToSave has run, so the next click in edit mode saves instead of
        /// cancelling; it is reset whenever edit mode is entered or closed.
        /// </summary>
        private bool save;

        protected abstract bool IsEditModeEnabled();
        protected abstract void SetEditModeEnabled(bool enabled);
        protected abstract void CancelEditMode();

        public EditContentPage()
        {
            editToolbarItem = new ToolbarItem(IsEditModeEnabled() ? Localization.Save : Localization.Edit, null, () =>
            {
                if (IsEditModeEnabled())
                {
                    if (save)
                    {
                        // Edit mode is not closed on this path; CloseEditMode resets it.
                        onEditModeSaveClicked();
                    }
                    else
                    {
                        // Closes first, so the cancel hook runs with edit mode already off.
                        CloseEditMode();

                        onEditModeCancelClicked();
                    }
                }
                else
                {
                    onEditModeEnabledClicked();
                }
            });
        }

        public void AddEditToolbarItem(int countUIElements)
        {
            // The item appears only with more than one element: a count of 1 adds nothing and 2
            // adds it. The flag stops a second add.
            if (!editToolbarItemAdded && countUIElements > 1)
            {
                ToolbarItems.Add(editToolbarItem);

                editToolbarItemAdded = true;
            }
        }

        public void RemoveEditToolbarItem()
        {
            if (editToolbarItemAdded)
            {
                ToolbarItems.Remove(editToolbarItem);

                editToolbarItemAdded = false;
            }
        }

        public override void OnPopped()
        {
            base.OnPopped();

            CancelEditMode();
        }

        protected virtual void onEditModeEnabledClicked()
        {
            save = false;

            editToolbarItem.Text = Localization.Cancel;

            SetEditModeEnabled(true);
        }

        protected virtual void onEditModeSaveClicked()
        {

        }

        protected virtual void onEditModeCancelClicked()
        {

        }

        public void ChangeEditModeToSave()
        {
            save = true;

            editToolbarItem.Text = Localization.Save;
        }

        public void CloseEditMode()
        {
            save = false;

            editToolbarItem.Text = Localization.Edit;

            SetEditModeEnabled(false);
        }
    }
}
