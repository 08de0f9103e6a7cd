using System;
using System.Diagnostics;
using System.Globalization;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ConversationBase;
using MembershipServicesClient;

namespace LorreLin
{
    /// <summary>
    /// Holds a window reference so it can disable that window while a print job runs. The print
    /// settings are per-instance properties, except the footer override, which is static.
    /// </summary>
    public class PrintHandler
    {
        private Window _parent;
        private MembershipDesktopLocation _appId;
        private string _printHeaderText;

        /// <summary>
        /// HeaderFontSize starts at 16. The caller can change it before printing, because
        /// DrawHeader reads it for each page.
        /// </summary>
        public PrintHandler(Window parent, MembershipDesktopLocation appId)
        {
            _parent = parent;
            _appId = appId;
            HeaderFontSize = 16;
        }

        ~PrintHandler()
        {
            _parent = null;
        }

        public double HeaderFontSize { get; set; }

        #region API

        /*
         * If the caller doesn't need the generic delegate approach (where the flowdoc might
         * have to be regenerated due to changes in the target device printing environment),
         * here is the simple case.
         * */
        public void StartPrint(FlowDocument flowDoc, string header)
        {
            // A null document is ignored. No dialog is shown and nothing is reported.
            if (flowDoc != null)
                PromptAndPrint(flowDoc, header);
        }

        /*
         * Generic call for callers that pass a delegate to get a formatted flowdoc.
         * If for some reason the delegate doesn't return a flowdoc, just cancel the
         * print operation.
         * */
        public void StartPrint(Func<FlowDocument> getFormattedDoc)
        {
            string header;
            bool useOriginal;
            // The header comes from HeaderText, not from the delegate, so it is HeaderOverride or
            // the app name with today's long date. The useOriginal flag is always false here and
            // is not read afterwards.
            FlowDocument flowDoc = GetRelevantFlowDocument(getFormattedDoc, out header, out useOriginal);
            if (flowDoc != null)
                PromptAndPrint(flowDoc, header);
        }
        #endregion

        private void PromptAndPrint(FlowDocument flowDoc, string header)
        {
            PrintDialog pDialog = new PrintDialog {
                PageRangeSelection = PageRangeSelection.AllPages,
                UserPageRangeEnabled = false
            };
            // The orientation is set on the dialog's PrintTicket before ShowDialog, so the dialog
            // opens with landscape already selected.
            if (PrintInLandscapeMode) {
                Debug.Print("Setting landscape for printing flowdoc");
                pDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
            }

            var answer = pDialog.ShowDialog();
            // Any override cursor is cleared after the dialog closes, whether the user confirmed
            // or cancelled.
            Mouse.OverrideCursor = null;
            if (answer == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The parent window is disabled so it cannot be used while printing blocks. The
                // finally block re-enables it and clears the wait cursor even if printing throws.
                _parent.IsEnabled = false;
                try
                {
                    PrintFlowDocument(pDialog, flowDoc, header);
                }
                finally
                {
                    _parent.IsEnabled = true;
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private FlowDocument GetRelevantFlowDocument(Func<FlowDocument> getFormattedDoc, out string header,
            out bool useOriginalFlowDocForPrinting)
        {
            useOriginalFlowDocForPrinting = false;
            FlowDocument flowDoc = getFormattedDoc();
            header = HeaderText;
            return flowDoc;
        }


        public string HeaderOverride { get; set; }
        public static string FooterCopyrightOverride { get; set; }

        /// <summary>
        /// This is the job description passed to PrintDocument. It uses HeaderOverride when that is
        /// not blank, otherwise the app name with no date.
        /// </summary>
        private string DescriptionFromHeader
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(HeaderOverride))
                    return HeaderOverride;
                return "DorreTor® " + MembershipHelpers.GetAppName(_appId, AppNameVersion.Full);
            }
        }
        /// <summary>
        /// This is the default page header. Unlike DescriptionFromHeader, it adds four spaces and
        /// DateTime.Now as a long date string, so the date reflects the moment StartPrint runs.
        /// </summary>
        private string HeaderText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(HeaderOverride))
                    return HeaderOverride;
                return "DorreTor " + MembershipHelpers.GetAppName(_appId, AppNameVersion.Full) + "    " + DateTime.Now.ToLongDateString();
            }
        }

        public bool PrintInLandscapeMode { get; set; }

        private void PrintFlowDocument(PrintDialog printDialog, FlowDocument printDoc, string headerText)
        {
            try
            {
                // This is stored in a field because DrawHeader's delegate signature has no
                // parameter for the text.
                _printHeaderText = headerText;
                var jobDefinition = new ConversationDocPaginator.PrintJobDefinition
                {
                    FooterHeight = 30,
                    HeaderHeight = 50,
                    Margins = new Thickness(48, 48, 48, 58),
                    Footer = DrawFooter,
                    UseOriginalFlowDocument = false
                };
                if (PrintInLandscapeMode)
                {
                    // Landscape pages are the printable area plus twice the left and top margins.
                    // For example, a printable width of 1000 with a 48 margin gives a page width
                    // of 1096.
                    jobDefinition.PageSize = new Size(printDialog.PrintableAreaWidth + jobDefinition.Margins.Left * 2,
                                                      printDialog.PrintableAreaHeight + jobDefinition.Margins.Top * 2);
                }
                // With an empty header, no Header delegate is assigned, so DrawHeader is not
                // passed to the paginator.
                if (!string.IsNullOrEmpty(headerText))
                    jobDefinition.Header = DrawHeader;
                var paginator = new ConversationDocPaginator(printDoc, jobDefinition);
                printDialog.PrintDocument(paginator, DescriptionFromHeader);
            }
            catch (PrintDialogException ex)
            {
                // Print-dialog failures are only written to debug output. Any other exception is
                // shown to the user, and neither one propagates.
                Debug.Print("{0}", ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was a problem printing your document: " + ex.Message, "Printing Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The header is drawn in maroon Arial at HeaderFontSize, starting at the header bounds'
        /// top-left corner. The page number is not used.
        /// </summary>
        private void DrawHeader(DrawingContext context, Rect bounds, int pageNumber)
        {
            var genTxt = new FormattedText(_printHeaderText,
                                           CultureInfo.GetCultureInfo("en-us"),
                                           FlowDirection.LeftToRight,
                                           new Typeface("Arial"),
                                           HeaderFontSize,
                                           Brushes.Maroon);
            context.DrawText(genTxt, bounds.TopLeft);
        }

        private static void DrawFooter(DrawingContext context, Rect bounds, int pageNumber)
        {
            // pageNumber is shown plus one, so page 0 prints as "Page 1".
            var pgNumTxt = new FormattedText(string.Format("Page {0,0}", (pageNumber + 1)),
                                              CultureInfo.GetCultureInfo("en-us"),
                                              FlowDirection.LeftToRight,
                                              new Typeface("Arial"),
                                              11,
                                              Brushes.Black);
            context.DrawText(pgNumTxt, bounds.BottomLeft);

            var copyrightTxt = " Sample Learning Works Inc., CA (DorreTor).  All rights reserved.";
            string footerYear = "Copyright © 2016-" + DateTime.Today.Year.ToString();
            var copyright = footerYear + copyrightTxt;
            if (!string.IsNullOrWhiteSpace(FooterCopyrightOverride)) copyright = FooterCopyrightOverride;
            
            var copyrightFormatted = new FormattedText(copyright,
                                                       CultureInfo.GetCultureInfo("en-us"),
                                                       FlowDirection.LeftToRight,
                                                       new Typeface("Arial"),
                                                       9,
                                                       Brushes.Gray);
            var copyrightOrigin = bounds.BottomRight;
            copyrightOrigin.Offset(-copyrightFormatted.Width, 0);
            context.DrawText(copyrightFormatted, copyrightOrigin);
        }
    }
}
