/*
 * Each extension builds the text of one launcher question and hands it, with the dialog's
 * registered name, to Show. Show packs the title, message and button style into DialogParameters
 * under fixed keys, which the dialog reads when it opens. The caller's callback receives the
 * result when the dialog closes.
 */
using System;
using Prism.Services.Dialogs;

namespace LauncherCoreLibrary.Extensions
{
    /// <summary>
    /// The launcher's questions to the user, each shown as a MessageDialog registered under its
    /// name; the callbacks read OK/Cancel or Yes/No.
    /// </summary>
    public static class DialogServiceExtensions
    {
        /// <summary>
        /// nameof makes each name equal to its constant's identifier, e.g. "LowBalanceDialog", and
        /// these must match the names the dialogs are registered under.
        /// </summary>
        public const string RequiredPaymentDialog = nameof(RequiredPaymentDialog);
        public const string LowBalanceDialog = nameof(LowBalanceDialog);
        public const string ClosePreviewsGameDialog = nameof(ClosePreviewsGameDialog);
        public const string RemoveGameDialog = nameof(RemoveGameDialog);

        /// <summary>
        /// This is the only question shown with OK/Cancel (yesNo false), so its callback must check
        /// for OK rather than Yes.
        /// </summary>
        public static void ShowRequiredPaymentDialog(this IDialogService dialogService, string gameTitle, Action<IDialogResult> callback)
            => Show(dialogService, RequiredPaymentDialog, "Payment required",
                $"\"{gameTitle}\" is a paid game and your balance is empty. Top up the wallet?", false, callback);

        public static void ShowLowBalanceDialog(this IDialogService dialogService, int balance, Action<IDialogResult> callback)
            => Show(dialogService, LowBalanceDialog, "Low balance",
                $"Your balance is low ({balance}). Top up the wallet now?", true, callback);

        public static void ShowClosePreviewsGameDialog(this IDialogService dialogService, string[] titles, Action<IDialogResult> callback)
            => Show(dialogService, ClosePreviewsGameDialog, "Another game is running",
                $"Close {string.Join(", ", titles)} and start the new game?", true, callback);

        public static void ShowRemoveGameDialog(this IDialogService dialogService, string gameTitle, Action<IDialogResult> callback)
            => Show(dialogService, RemoveGameDialog, "Remove game", $"Remove \"{gameTitle}\" from this computer?", true, callback);

        private static void Show(IDialogService dialogService, string name, string title, string message, bool yesNo, Action<IDialogResult> callback)
        {
            var parameters = new DialogParameters();
            // These keys must match the ones read in OnDialogOpened.
            parameters.Add("title", title);
            parameters.Add("message", message);
            parameters.Add("yesNo", yesNo);
            dialogService.ShowDialog(name, parameters, callback);
        }
    }
}
