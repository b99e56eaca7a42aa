// Stand-in for the outside drive library DriveSupport: the callbacks the library asks the application through.
using System.Collections;

namespace DriveSupport
{
    /// <summary>
    /// The application's callbacks for texts, settings and questions to the user.
    /// </summary>
    public static class Notification
    {
        /// <summary>
        /// The buttons a notification offers.
        /// </summary>
        public enum NotificationButtons
        {
            OK,
            OKCancel,
            YesNo,
            YesNoCancel
        }

        /// <summary>
        /// The icon a notification shows.
        /// </summary>
        public enum NotificationIcons
        {
            None,
            Critical,
            Question,
            Warning,
            Info,
            Error,
            Stop,
            Exclamation,
            Information
        }

        public delegate string FormatStringDelegate(string resourceKey, params object[] objList);
        public delegate int ResourcedIntDelegate(string key);
        public delegate bool ResourcedBoolDelegate(string key);
        public delegate bool ShowNotificationDelegate(string message, string title, NotificationButtons buttons, NotificationIcons icons);
        public delegate string ShowOpenFileNotificationDelegate(string extension, string filterText);
        public delegate bool ShowWarningDelegate(string title, string message, string checkBoxInfo, bool showCheckBox);
        public delegate void ShowReleaseNotesDelegate(string releaseNotes);
        public delegate string SelectNfcReaderDelegate(IEnumerable listOfItems);
        public delegate bool ShowFirmwareUpgradeInfoDelegate(string text1, string text2, string releaseNotes);

        /// <summary>
        /// Formats the text of a resource key with its arguments.
        /// </summary>
        public static FormatStringDelegate FormatString;

        /// <summary>
        /// Reads an integer branding setting by name.
        /// </summary>
        public static ResourcedIntDelegate ResourcedInt;

        /// <summary>
        /// Reads a boolean branding setting by name.
        /// </summary>
        public static ResourcedBoolDelegate ResourcedBool;

        /// <summary>
        /// Shows a message; true when the user answered OK or Yes.
        /// </summary>
        public static ShowNotificationDelegate ShowNotification;

        /// <summary>
        /// Asks the user for a file of the given extension; null on cancel.
        /// </summary>
        public static ShowOpenFileNotificationDelegate ShowOpenFileNotification;

        /// <summary>
        /// Shows a firmware upgrade warning; true when the user goes on.
        /// </summary>
        public static ShowWarningDelegate ShowWarning;

        /// <summary>
        /// Shows release notes.
        /// </summary>
        public static ShowReleaseNotesDelegate ShowReleaseNotes;

        /// <summary>
        /// Asks the user to pick one of the NFC readers found.
        /// </summary>
        public static SelectNfcReaderDelegate SelectNfcReader;

        /// <summary>
        /// Shows firmware upgrade information; true when the user goes on.
        /// </summary>
        public static ShowFirmwareUpgradeInfoDelegate ShowFirmwareUpgradeInfo;
    }
}
