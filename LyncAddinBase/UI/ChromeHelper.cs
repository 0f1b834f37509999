/*
 * Applies three DWM calls from dwmapi.dll to the borders and rectangle of the add-in window.
 * InitializeWinComponents has to hand over the elements first; until then the colour and border
 * setters do nothing, since each checks for null. UpdateIsGlassEnabled caches the composition
 * state that UpdateBlurWindow reads, so it must run before blur is asked for. Each native call
 * catches only DllNotFoundException and EntryPointNotFoundException, falling back to no glass or
 * system colours.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LyncAddin
{
    /// <summary>
    /// Styles the option pane of the add-in window after the Windows chrome: glass (DWM
    /// composition), the colorization colour and the pane borders. Where the DWM API is absent
    /// the glass and colour calls do nothing.
    /// </summary>
    public class ChromeHelper
    {
        /// <summary>
        /// Sequential layout matches the native struct: flags, enable, region handle, transition
        /// flag; the bool fields marshal as four-byte Win32 BOOLs by default.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DWM_BLURBEHIND
        {
            public int dwFlags;
            public bool fEnable;
            public IntPtr hRgnBlur;
            public bool fTransitionOnMaximized;
        }

        /// <summary>
        /// Tells DWM that only fEnable is set, so hRgnBlur and fTransitionOnMaximized stay at their
        /// defaults and are ignored.
        /// </summary>
        private const int DWM_BB_ENABLE = 1;

        [DllImport("dwmapi.dll")]
        private static extern int DwmIsCompositionEnabled(out bool enabled);

        /// <summary>
        /// Returns 0 on success and packs the colour as 0xAARRGGBB in colorization.
        /// </summary>
        [DllImport("dwmapi.dll")]
        private static extern int DwmGetColorizationColor(out uint colorization, out bool opaqueBlend);

        [DllImport("dwmapi.dll")]
        private static extern int DwmEnableBlurBehindWindow(IntPtr hwnd, ref DWM_BLURBEHIND blurBehind);

        private readonly Window myWindow;
        private readonly ConfigurationDataManager myConfig;
        private Border myOutterBorder;
        private Border myInnerBorder;
        private Rectangle myRectangle;
        /// <summary>
        /// False until UpdateIsGlassEnabled runs, so UpdateBlurWindow does nothing before the first
        /// update.
        /// </summary>
        private bool isGlassEnabled;

        /// <summary>
        /// win and config may be null: UpdateBlurWindow checks myWindow and InitializePaneColor
        /// checks myConfig.
        /// </summary>
        public ChromeHelper(IntPtr clientHwnd, Window win, ConfigurationDataManager config)
        {
            myWindow = win;
            myConfig = config;
        }

        /// <summary>
        /// Keeps the pane's borders and rectangle (the pane and its grid row keep the sizes the
        /// decorator gave them) and paints the pane colour.
        /// </summary>
        public void InitializeWinComponents(Border outer, Border inner, Rectangle rect, Canvas pane, RowDefinition grid)
        {
            myOutterBorder = outer;
            myInnerBorder = inner;
            myRectangle = rect;
            // Painted here because the rectangle is known only from now on; an earlier
            // InitializePaneColor call returns without painting.
            InitializePaneColor();
        }

        public void SetPaneNoBorder()
        {
            SetBorders(new Thickness(0));
        }

        public void SetPaneAreaBorderStyle()
        {
            // Thickness 1 on both borders plus the inactive system brush; SetPaneNoBorder sets
            // thickness 0 and leaves the brush as it was.
            SetBorders(new Thickness(1));
            UpdateBorderColor();
        }

        public void UpdateIsGlassEnabled()
        {
            bool enabled = false;
            try
            {
                DwmIsCompositionEnabled(out enabled);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }
            // enabled starts false and is assigned only on a successful call, so a missing DWM
            // turns glass off instead of keeping the old value.
            isGlassEnabled = enabled;
        }

        /// <summary>
        /// Blurs what lies behind the add-in window while glass is on.
        /// </summary>
        public void UpdateBlurWindow()
        {
            if (!isGlassEnabled || myWindow == null)
            {
                return;
            }
            // The handle is zero until the window's source exists, for example before it is shown;
            // blur is skipped then.
            IntPtr hwnd = new WindowInteropHelper(myWindow).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            DWM_BLURBEHIND blur = new DWM_BLURBEHIND();
            blur.dwFlags = DWM_BB_ENABLE;
            blur.fEnable = true;
            try
            {
                // The HRESULT is ignored; a failed call leaves the window unblurred.
                DwmEnableBlurBehindWindow(hwnd, ref blur);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }
        }

        /// <summary>
        /// Fills the pane rectangle with the colorization colour (the system control colour when
        /// there is none). The Galdevia theme keeps its own pane background.
        /// </summary>
        public void InitializePaneColor()
        {
            // A null myConfig counts as the Galdevia theme being off.
            if (myRectangle == null || (myConfig != null && myConfig.IsGaldeviaDefaultThemeEnabled))
            {
                return;
            }
            Color color;
            myRectangle.Fill = new SolidColorBrush(TryGetColorizationColor(out color) ? color : SystemColors.ControlColor);
        }

        public void UpdateBorderColor()
        {
            // The inactive state takes the system brush, never the colorization colour.
            SetBorderBrush(SystemColors.InactiveBorderBrush);
        }

        public void UpdateActiveBorderColor()
        {
            Color color;
            // The active state takes the colorization colour when DWM returns one, else the system
            // active border brush.
            SetBorderBrush(TryGetColorizationColor(out color) ? new SolidColorBrush(color) : SystemColors.ActiveBorderBrush);
        }

        private static bool TryGetColorizationColor(out Color color)
        {
            // Transparent is what the out value carries on failure; callers use a system colour
            // whenever this returns false.
            color = Colors.Transparent;
            try
            {
                uint argb;
                bool opaque;
                // Any nonzero HRESULT counts as failure.
                if (DwmGetColorizationColor(out argb, out opaque) != 0)
                {
                    return false;
                }
                // Unpacks 0xAARRGGBB: 0xC4284AA0 gives A 0xC4, R 0x28, G 0x4A, B 0xA0; each byte
                // cast keeps only the low eight bits of the shift.
                color = Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
                return true;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Each border is checked on its own, so one that is missing does not stop the other from
        /// changing.
        /// </summary>
        private void SetBorders(Thickness thickness)
        {
            if (myOutterBorder != null)
            {
                myOutterBorder.BorderThickness = thickness;
            }
            if (myInnerBorder != null)
            {
                myInnerBorder.BorderThickness = thickness;
            }
        }

        private void SetBorderBrush(Brush brush)
        {
            if (myOutterBorder != null)
            {
                myOutterBorder.BorderBrush = brush;
            }
            if (myInnerBorder != null)
            {
                myInnerBorder.BorderBrush = brush;
            }
        }
    }
}
