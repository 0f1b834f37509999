using System.Windows;
using System.Windows.Media;

namespace LyncAddin
{
    /// <summary>
    /// The incoming call toast. The handler sets its template ("GaldeviaWindowTheme" or
    /// "LyncWindowTheme") and, before the template is applied, the properties the template shows.
    /// Every button closes the toast: answering and redirecting the call are not part of this
    /// program.
    /// </summary>
    public partial class LyncIncomingToast : Window
    {
        public LyncIncomingToast()
        {
            InitializeComponent();
            DataContext = this;
            AcceptButtonVisibility = Visibility.Visible;
            AcceptFunctionEnabled = true;
        }

        public string CallingID { get; set; }
        public string IsCallingText { get; set; }
        public string AcceptButtonText { get; set; }
        public string DeclineButtonText { get; set; }
        public string RedirectButtonText { get; set; }
        public ImageSource AcceptButtonImage { get; set; }
        public ImageSource DeclineButtonImage { get; set; }
        public ImageSource AltBkgImage { get; set; }
        public Visibility AcceptButtonVisibility { get; set; }
        public bool AcceptFunctionEnabled { get; set; }

        /// <summary>Set by whoever makes the toast when the call must not be answered here.</summary>
        public bool DisableAnswer { get; set; }

        public bool disableAnswer()
        {
            return DisableAnswer;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
