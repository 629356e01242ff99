// Stand-in for Acr.UserDialogs: the driver's side of the dialogs (the user). Answers are handed in before the
// action, in order; what the app showed is recorded.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public static class UserDialogsDriver
    {
        /// <summary>Alerts shown (Alert and AlertAsync), in order; each was tapped OK at once.</summary>
        public static List<AlertConfig> Alerts { get; } = new List<AlertConfig>();

        /// <summary>Titles of the loading indicators shown, in order.</summary>
        public static List<string> Loadings { get; } = new List<string>();

        /// <summary>How many loading indicators show now: their mask keeps the user from tapping the page below.</summary>
        public static int LoadingsShowing => _loadingsShowing;
        internal static int _loadingsShowing;

        /// <summary>The answers to the next confirms (true: OK).</summary>
        public static Queue<bool> Confirms { get; } = new Queue<bool>();

        /// <summary>The answers to the next prompts, e.g. new PromptResult(true, "text").</summary>
        public static Queue<PromptResult> Prompts { get; } = new Queue<PromptResult>();

        /// <summary>The buttons tapped in the next action sheets (the button's text, or the cancel text).</summary>
        public static Queue<string> ActionSheets { get; } = new Queue<string>();

        /// <summary>Forgets answers and records.</summary>
        public static void Reset()
        {
            Alerts.Clear();
            Loadings.Clear();
            Confirms.Clear();
            Prompts.Clear();
            ActionSheets.Clear();
        }

        internal static T Answer<T>(Queue<T> answers, string kind, string title, string message)
        {
            // An unanswered question throws here, where the real dialog would wait for the user.
            if (answers.Count == 0)
            {
                throw new InvalidOperationException($"The app asked a {kind} nobody answered: {title}: {message}");
            }
            return answers.Dequeue();
        }
    }
}
