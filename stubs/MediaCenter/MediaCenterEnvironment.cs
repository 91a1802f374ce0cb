// Stand-in for the media-center host's dialogs (Microsoft.MediaCenter): a plain stand-in that
// prints each dialog, keeps it, and gives the answer set by a caller (None: nobody answered).
using System;
using System.Collections.Generic;

namespace Microsoft.MediaCenter
{
    [Flags]
    public enum DialogButtons
    {
        Ok = 1,
        Cancel = 2,
        Yes = 4,
        No = 8
    }

    public enum DialogResult
    {
        None,
        Ok,
        Cancel,
        Yes,
        No
    }

    public class MediaCenterEnvironment
    {
        private List<string> dialogs = new List<string>();

        public MediaCenterEnvironment()
        {
            Answer = DialogResult.None;
        }

        /// <summary>
        /// The answer every dialog gives.
        /// </summary>
        public DialogResult Answer { get; set; }

        /// <summary>
        /// Each dialog shown, as its caption, a colon and its text.
        /// </summary>
        public List<string> Dialogs
        {
            get { lock (dialogs) { return new List<string>(dialogs); } }
        }

        public DialogResult Dialog(string text, string caption, DialogButtons buttons, int timeout, bool isModal)
        {
            Console.WriteLine("[host] dialog " + caption + ": " + text);
            lock (dialogs)
            {
                dialogs.Add(caption + ": " + text);
            }
            return Answer;
        }
    }
}
