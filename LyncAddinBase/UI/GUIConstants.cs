using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LyncAddin
{
    /// <summary>
    /// Font used by the add-in's own texts on the bar and in tooltips.
    /// </summary>
    public static class GUIConstants
    {
        public static FontFamily FontFamily
        {
            get { return new FontFamily("Segoe UI"); }
        }

        public static FontStyle FontStyle
        {
            get { return FontStyles.Normal; }
        }
    }

    public static class GUICommonFunc
    {
        /// <summary>
        /// Gives the tooltip the add-in's font.
        /// </summary>
        public static void SetFontInformationOnToolTip(ToolTip tip)
        {
            tip.FontFamily = GUIConstants.FontFamily;
            tip.FontStyle = GUIConstants.FontStyle;
        }
    }
}
