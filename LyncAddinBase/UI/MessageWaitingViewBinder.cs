using System.Windows.Controls;

namespace LyncAddin
{
    /// <summary>
    /// Shows the message-waiting image and tooltip text on the bar's message-waiting button.
    /// </summary>
    public class MessageWaitingViewBinder
    {
        private readonly Framework.IBootstrapper myBootStrapper;
        private readonly Button myButton;

        public MessageWaitingViewBinder(Framework.IBootstrapper bootstrapper, Button button)
        {
            myBootStrapper = bootstrapper;
            myButton = button;
        }

        public void CreateBinding()
        {
            Image image = new Image();
            image.Source = myBootStrapper.ImageStore.MessageWaitingImage;
            myButton.Content = image;

            ToolTip tip = myButton.ToolTip as ToolTip;
            LyncBootstrapper lyncBootstrapper = myBootStrapper as LyncBootstrapper;
            if (tip != null && lyncBootstrapper != null && lyncBootstrapper.LanguageManager != null)
            {
                tip.Content = lyncBootstrapper.LanguageManager.GetDisplayText("String_MessageWaiting");
            }
        }

        /// <summary>
        /// Takes the image and text off the button; harmless when CreateBinding never ran.
        /// </summary>
        public void RemoveBinding()
        {
            myButton.Content = null;
            ToolTip tip = myButton.ToolTip as ToolTip;
            if (tip != null)
            {
                tip.Content = null;
            }
        }
    }
}
