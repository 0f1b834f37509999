using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace LyncAddin
{
    /// <summary>
    /// The incoming call toast. The handler sets its template ("GaldeviaWindowTheme" or
    /// "LyncWindowTheme") and the properties the template shows. Every button closes the toast:
    /// answering and redirecting the call are not part of this program.
    /// </summary>
    public partial class LyncIncomingToast : Window, INotifyPropertyChanged
    {
        private string callingID;
        private string isCallingText;
        private string acceptButtonText;
        private string declineButtonText;
        private string redirectButtonText;
        private ImageSource acceptButtonImage;
        private ImageSource declineButtonImage;
        private ImageSource altBkgImage;
        private Visibility acceptButtonVisibility = Visibility.Visible;
        private bool acceptFunctionEnabled = true;

        public LyncIncomingToast()
        {
            InitializeComponent();
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Set by whoever makes the toast when the call must not be answered here.</summary>
        public bool DisableAnswer { get; set; }

        public bool disableAnswer()
        {
            return DisableAnswer;
        }

        public string CallingID
        {
            get { return callingID; }
            set { callingID = value; OnPropertyChanged("CallingID"); }
        }

        public string IsCallingText
        {
            get { return isCallingText; }
            set { isCallingText = value; OnPropertyChanged("IsCallingText"); }
        }

        public string AcceptButtonText
        {
            get { return acceptButtonText; }
            set { acceptButtonText = value; OnPropertyChanged("AcceptButtonText"); }
        }

        public string DeclineButtonText
        {
            get { return declineButtonText; }
            set { declineButtonText = value; OnPropertyChanged("DeclineButtonText"); }
        }

        public string RedirectButtonText
        {
            get { return redirectButtonText; }
            set { redirectButtonText = value; OnPropertyChanged("RedirectButtonText"); }
        }

        public ImageSource AcceptButtonImage
        {
            get { return acceptButtonImage; }
            set { acceptButtonImage = value; OnPropertyChanged("AcceptButtonImage"); }
        }

        public ImageSource DeclineButtonImage
        {
            get { return declineButtonImage; }
            set { declineButtonImage = value; OnPropertyChanged("DeclineButtonImage"); }
        }

        public ImageSource AltBkgImage
        {
            get { return altBkgImage; }
            set { altBkgImage = value; OnPropertyChanged("AltBkgImage"); }
        }

        public Visibility AcceptButtonVisibility
        {
            get { return acceptButtonVisibility; }
            set { acceptButtonVisibility = value; OnPropertyChanged("AcceptButtonVisibility"); }
        }

        public bool AcceptFunctionEnabled
        {
            get { return acceptFunctionEnabled; }
            set { acceptFunctionEnabled = value; OnPropertyChanged("AcceptFunctionEnabled"); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
