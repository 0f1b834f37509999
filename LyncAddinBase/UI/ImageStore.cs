using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LyncAddin
{
    /// <summary>
    /// The add-in's images, each loaded on demand from the icon assembly's UI/Images resources. It
    /// holds no WPF object, so the bootstrapper can keep it without loading WPF.
    /// </summary>
    public class ImageStore
    {
        protected readonly Framework.IBootstrapper myBootStrapper;

        public ImageStore(Framework.IBootstrapper bootstrapper)
        {
            myBootStrapper = bootstrapper;
        }

        public ImageSource ASeparator
        {
            get { return LoadImage("ASeparator"); }
        }

        /// <summary>A new Image element each time, since an element can have only one parent.</summary>
        public Image SmallPhoneButtonImage
        {
            get { return CreateImage("SmallPhoneButton"); }
        }

        /// <summary>A new Image element each time, since an element can have only one parent.</summary>
        public Image BigPhoneButtonImage
        {
            get { return CreateImage("BigPhoneButton"); }
        }

        /// <summary>An ImageSource.</summary>
        public object ToastAcceptImage
        {
            get { return LoadImage("ToastAccept"); }
        }

        public ImageSource Logo
        {
            get { return LoadImage("GaldeviaLogo"); }
        }

        public ImageSource MessageWaitingImage
        {
            get { return LoadImage("MessageWaiting"); }
        }

        /// <summary>
        /// Loads UI/Images/&lt;name&gt;.png from the resources of the registry helper's icon assembly.
        /// </summary>
        protected ImageSource LoadImage(string name)
        {
            // Touching the pack scheme registers it when no WPF Application has done so yet.
            string scheme = System.IO.Packaging.PackUriHelper.UriSchemePack;
            Uri uri = new Uri(string.Format("{0}://application:,,,/{1};component/UI/Images/{2}.png", scheme, myBootStrapper.ConfigurationDataManager.RegistryHelper.IconAssembly(), name));
            BitmapImage image = new BitmapImage(uri);
            image.Freeze();
            return image;
        }

        private Image CreateImage(string name)
        {
            Image image = new Image();
            image.Source = LoadImage(name);
            return image;
        }
    }

    /// <summary>Images of the Lync theme.</summary>
    public class LyncImageStore : ImageStore
    {
        public LyncImageStore(Framework.IBootstrapper bootstrapper)
            : base(bootstrapper)
        {
        }
    }

    /// <summary>Images of the Galdevia theme, which also draws the toast's decline button and background.</summary>
    public class LyncAltImageStore : ImageStore
    {
        public LyncAltImageStore(Framework.IBootstrapper bootstrapper)
            : base(bootstrapper)
        {
        }

        public ImageSource ToastDeclineImage
        {
            get { return LoadImage("ToastDecline"); }
        }

        public ImageSource ToastBkgImage
        {
            get { return LoadImage("ToastBkg"); }
        }
    }
}
