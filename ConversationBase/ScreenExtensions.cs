/*
 * Win32 helpers for monitor DPI, for drawing on the screen device context and for detecting the
 * Windows version from the registry. GetDpi picks its method from that version check. When the
 * product name names Windows 8.1 or 10, it asks the monitor under the screen's top-left corner;
 * otherwise it reads the system-wide DPI from the screen device context.
 */
using System;
using System.Drawing;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ConversationBase 
{
	public static class ScreenExtensions
	{
        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint([In]Point pt, [In]uint dwFlags);

        [DllImport("Shcore.dll")]
        private static extern IntPtr GetDpiForMonitor([In]IntPtr hmonitor, [In]DpiType dpiType, out uint dpiX, out uint dpiY);

        /// <summary>
        /// GetDeviceCaps indices for logical pixels per inch, horizontally and vertically.
        /// </summary>
        public const int LOGPIXELSX = 88;
        public const int LOGPIXELSY = 90;

        [DllImport( "gdi32.dll" )]
        public static extern int GetDeviceCaps( IntPtr hDc, int nIndex );

        [DllImport( "user32.dll" )]
        public static extern IntPtr GetDC( IntPtr hWnd );

        [DllImport( "user32.dll" )]
        public static extern int ReleaseDC( IntPtr hWnd, IntPtr hDc );

        public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            if ( IsWindows8Dot1OrLater() == false )
            {
                // Device context of the whole screen; it is released once both values are read,
                // and 96, the default DPI, is used if it cannot be obtained.
                IntPtr desktopWindow = GetDC( IntPtr.Zero );
                if(desktopWindow != IntPtr.Zero)
                {
                    dpiX = (uint) GetDeviceCaps( desktopWindow, LOGPIXELSX );
                    dpiY = (uint) GetDeviceCaps( desktopWindow, LOGPIXELSY );
                    ReleaseDC( IntPtr.Zero, desktopWindow );
                }
                else
                {
                    dpiX = 96;
                    dpiY = 96;
                }
            }
            else
            {
                // One pixel inside the top-left corner so the point lies on this screen;
                // MONITOR_DEFAULTTONEAREST still yields a monitor if it does not.
                var pnt = new Point( screen.Bounds.Left + 1, screen.Bounds.Top + 1 );
                var mon = MonitorFromPoint( pnt, 2/*MONITOR_DEFAULTTONEAREST*/ );
                GetDpiForMonitor( mon, dpiType, out dpiX, out dpiY );
            }
        }
        
        
        /// <summary>
        /// Scales a point by 96/dpi on each axis, with the offset truncated to whole units. At 144
        /// DPI scaleX is 1 - 96/144 = 1/3, so X = 300 moves by -100 to 200; at 96 DPI the point is
        /// unchanged.
        /// </summary>
        public static System.Windows.Point ScaleUsingDpi( System.Windows.Point point, uint dpiX, uint dpiY )
		{
            double scaleX = 1 - (96.0 / dpiX);
            double scaleY = 1 - (96.0 / dpiY);

            point.Offset( ( int ) ( -scaleX * point.X ), ( int ) ( -scaleY * point.Y ) );

            return point;
		}

        public static void DrawIt( RectangleF rect, Brush brush)
        {
            // Draws straight onto the screen DC, outside any window; the DC is released after the
            // Graphics object is disposed.
            var hDC = GetDC( IntPtr.Zero );
            using( Graphics g = Graphics.FromHdc( hDC ) )
            {
                g.FillRectangle( brush, rect.X, rect.Y, rect.Width, rect.Height );
            }
            ReleaseDC( IntPtr.Zero, hDC );
        }

        internal static bool IsCurrentOSContains( string name )
        {
            // Matches any product name containing the given text; a missing key gives false.
            using( RegistryKey windowsNTKey = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\Windows NT\CurrentVersion" ) )
            if(windowsNTKey != null)
            {
                var productName = ( string ) windowsNTKey.GetValue( "ProductName" );
                return productName.Contains( name );
            }
            return false;
        }
        public static bool IsWindows8Dot1()
        {
            return IsCurrentOSContains( "Windows 8.1" );
        }
        public static bool IsWindows10()
        {
            return IsCurrentOSContains( "Windows 10" );
        }
        /// <summary>
        /// Any product name containing neither string returns false and sends GetDpi to the system
        /// DPI path.
        /// </summary>
        public static bool IsWindows8Dot1OrLater()
        {
            return IsWindows8Dot1() || IsWindows10();
        }
	}
}	
