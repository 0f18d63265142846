/*
 * Extension methods on Exception that each return the same exception, so calls can be chained, for
 * example before a throw. Log passes the message and exception to Logger.WriteLog. DisplaySorry
 * shows an error box that includes the exception message.
 */
using System;
using System.Windows;

namespace ADPhotoEditor.Utils
{
    public static class ExceptionHelperLog
    {
        public static Exception Log(this Exception ex, string msg)
        {
            Logger.WriteLog(msg, ex);
            return ex;
        }

        /// <summary>
        /// With top set, the box is shown with MessageBoxOptions.DefaultDesktopOnly. Otherwise it
        /// is a plain message box with the same text.
        /// </summary>
        public static Exception DisplaySorry(this Exception ex, bool top = true)
        {
            if (top)
            {
                MessageBox.Show("Sorry, something went wrong. :(" + Environment.NewLine + "Please contact support@syverio.com and we will solve this problem."
                                + Environment.NewLine + Environment.NewLine + "More details: " + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error,
                                MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
            }
            else
            {
                MessageBox.Show("Sorry, something went wrong. :(" + Environment.NewLine + "Please contact support@syverio.com and we will solve this problem."
                                + Environment.NewLine + Environment.NewLine + "More details: " + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            } return ex;
        }
    }
}
