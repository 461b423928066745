/*
 * Contract for a page-backed view: a loading indicator, message and confirmation dialogs,
 * empty-content and error states, hiding messages, and navigation. Only the confirmation dialog
 * yields a bool; error handling takes either an exception or a message string, with a flag for a
 * dialog.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls {

    public interface IBaseView {
        void ShowLoading();
        void HideLoading();
        Task ShowMessageDialog(string title, string message, string button);
        Task<bool> ShowConfirmMessageDialog(string title, string message, string buttonYes, string buttonNo);
        void OnEmptyContent();
        void OnEmptyContent(string customMessage);
        void OnError(Exception e, bool dialog);
        void OnError(string message, bool dialog);
        void HideAllMesages();
        Page Page { get; }
        INavigation Navigation { get; }
        void PopAsync();
        void PopModalAsync();
    }

}
