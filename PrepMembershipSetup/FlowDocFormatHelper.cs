/*
 * Builds WPF FlowDocuments of setup help pages: a one-line instruction, Spanish keyboard layout
 * and language pack install steps, sound device advice, Media Player repair steps and microphone
 * troubleshooting. Each public builder appends styled paragraphs, tables and bordered screenshots
 * to the document it is given and returns that same document. CreateSmartParagraph reads the |, #,
 * ~ and @ markers in the text. Before building, each method sets the static
 * SimpleInlineFormatter.DelegateFormatting flag and subscribes
 * SimpleInlineFormatter_CustomInlineRequested. It clears the flag and unsubscribes before
 * returning, so the shared formatter is left as it was found. GetImageContainer supplies most
 * screenshots as framed inline elements.
 */
using FlowDocFormatter;
using InlineFormatter;
using MembershipServicesClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;

namespace PrepMembershipSetup
{
    /// <summary>
    /// Holds no state of its own. It takes styles and the default font from the base class, which
    /// is built from a Window that supplies style resources.
    /// </summary>
    internal class FlowDocFormatHelper : FlowDocFormatHelperBase
    {
        public FlowDocFormatHelper(Window windowStyleResources) : base(windowStyleResources)
        {
        }
        /// <summary>
        /// Sends tag resolution to MembershipHelpers so that name tags in paragraph text resolve
        /// the same way as elsewhere in the membership code.
        /// </summary>
        public override string GetNameFromTag(string text)
        {
            return MembershipHelpers.GetNameFromTag(text);
        }
        /// <summary>
        /// Returns a document holding one left-aligned paragraph in the basic 12-point report
        /// style, with the instruction text prefixed by "~ ".
        /// </summary>
        public FlowDocument PostUserInstrucion(string instruction, FlowDocument flowDoc)
        {
            // This is the only builder here that accepts a null document. The others read
            // flowDoc.FontFamily at once and would throw a NullReferenceException on null.
            if (flowDoc == null) flowDoc = new FlowDocument();

            // The flag and the handler are static and shared. They must be set before any
            // CreateSmartParagraph call in this method, and they are undone at its end.
            SimpleInlineFormatter.DelegateFormatting = true;
            SimpleInlineFormatter.CustomInlineRequested += SimpleInlineFormatter_CustomInlineRequested;

            flowDoc.FontFamily = _defaultFontFamily;
            // Every builder uses the same 3-unit page padding, so all the pages line up the same
            // way.
            flowDoc.PagePadding = new Thickness(3.0);

            // This uniform 1-unit thickness is passed as the paragraph margin, not as an image
            // border, whatever its name says.
            Thickness imageBorder = new Thickness(1, 1, 1, 1);

            Paragraph p;
            p = CreateSmartParagraph($"~ {instruction}", GetBasicReportStyle(12), imageBorder, null);
            p.TextAlignment = TextAlignment.Left;  //THIS IS CRITICAL.  If this is Center the alignment doesn't work.
            flowDoc.Blocks.Add(p);

            // Reverses both steps taken at the start. Because each call adds the handler once and
            // removes it once, repeated calls do not pile up subscriptions.
            SimpleInlineFormatter.DelegateFormatting = false;
            SimpleInlineFormatter.CustomInlineRequested -= SimpleInlineFormatter_CustomInlineRequested;
            return flowDoc;
        }
        /// <summary>
        /// Lays a flat list of strings out in a grid with three equal star-width columns, filled
        /// row by row. An entry such as "perro|dog" shows "perro" followed by "dog" in dark gray
        /// italics.
        /// </summary>
        private Table Create3ColumnListOfStrings(List<string> wordList, Style style)
        {
            Table table = new Table();
            table.Margin = new Thickness(8, 1, 8, 1);
            table.Columns.Add(new TableColumn() { Width = new GridLength(20, GridUnitType.Star) });
            table.Columns.Add(new TableColumn() { Width = new GridLength(20, GridUnitType.Star) });
            table.Columns.Add(new TableColumn() { Width = new GridLength(20, GridUnitType.Star) });

            // Always reserves one more row than the full rows need. For 7 words this gives 7/3 + 1
            // = 3 rows, filled as 3, 3 and 1. For 6 words it also gives 3 rows, and the last one
            // stays all null.
            int tableRows = ((wordList.Count / 3) + 1);
            // Slots that no word is written to stay null, and the rendering loop below skips them.
            string[,] cellWords = new string[tableRows, 3];
            int colCounter = 0;
            int rowCounter = 0;
            for (int counter = 0; counter < wordList.Count; counter++)
            {
                cellWords[rowCounter, colCounter] = wordList[counter];
                colCounter++;
                // Wraps to the next row after the third column. Word index k therefore lands at
                // row k/3 and column k%3; for example, word 4 goes to row 1, column 1.
                if (colCounter == 3)
                {
                    //Move to next row
                    rowCounter++;
                    colCounter = 0;
                }
            }
            // Each row gets its own TableRowGroup. A row whose slots are all null is still added,
            // as a row with no cells.
            for (int rowNum = 0; rowNum < tableRows; rowNum++)
            {
                TableRow row = new TableRow();
                TableRowGroup group = new TableRowGroup();
                for (int colNum = 0; colNum < 3; colNum++)
                {
                    // Null, empty and whitespace-only entries produce no cell. The remaining cells
                    // in that row then shift left.
                    if (String.IsNullOrWhiteSpace(cellWords[rowNum, colNum]))
                    {
                        //don't add
                        continue;
                    }
                    //Handle word|translation
                    string words = cellWords[rowNum, colNum];
                    Paragraph para = new Paragraph();
                    // RemoveEmptyEntries drops empty pieces. So "|dog" splits to one piece and
                    // "a||b" splits to two.
                    string[] wordAndTranslation = words.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    // Only exactly two pieces are treated as a word and its translation. One
                    // piece, or three or more such as "a|b|c", falls through to the else branch,
                    // which shows the whole original string, pipes included.
                    if (wordAndTranslation.Length == 2)
                    {
                        para.Inlines.Add(new Run(wordAndTranslation[0]) { Style = style });
                        // The translation keeps the shared style but overrides the foreground
                        // locally with dark gray, and Italic adds the slant.
                        para.Inlines.Add(new Italic(new Run(wordAndTranslation[1]) { Style = style, Foreground = Brushes.DarkGray }));
                    }
                    else
                    {
                        para.Inlines.Add(new Run(words) { Style = style });
                    }
                    para.Margin = new Thickness(1, 1, 1, 1);

                    TableCell cell = new TableCell() { Padding = new Thickness(4, 1, 4, 1) };
                    cell.Blocks.Add(para);
                    row.Cells.Add(cell);
                }
                group.Rows.Add(row);
                table.RowGroups.Add(group);
            }
            return table;
        }

        /// <summary>
        /// Appends the keyboard layout page: what the layout is and why it helps, two layout
        /// screenshots, how to switch layouts, and eight numbered install steps with screenshots.
        /// The document must not be null.
        /// </summary>
        public FlowDocument GetLanguageKeyboardInstallInstructions(FlowDocument flowDoc, RequestNavigateEventHandler hyperlinkMethod)
        {
            SimpleInlineFormatter.DelegateFormatting = true;
            SimpleInlineFormatter.CustomInlineRequested += SimpleInlineFormatter_CustomInlineRequested;

            flowDoc.FontFamily = _defaultFontFamily;
            flowDoc.PagePadding = new Thickness(3.0);

            // A 14-point body style, an 18-point subheading style and the base Heading style set
            // the three text levels used on the page.
            var reportStyle = GetReportStyle(14);
            var subheadingStyle = GetReportStyle(18);
            Thickness paragraphMargin = new Thickness(8, 12, 8, 12);
            Style headingStyle = GetBasicStyle(BasicStyle.Heading);
            // The emphasis style is a 13-point report style with setters added for maroon text,
            // italics and a yellow background. It is used for the "Note" paragraphs.
            var emphasisStyle = GetReportStyle(13);
            Setter s = new Setter() { Property = Run.ForegroundProperty, Value = Brushes.Maroon };
            emphasisStyle.Setters.Add(s);
            Setter s2 = new Setter() { Property = Run.FontStyleProperty, Value = FontStyles.Italic };
            emphasisStyle.Setters.Add(s2);
            Setter s3 = new Setter() { Property = Run.BackgroundProperty, Value = Brushes.Yellow };
            emphasisStyle.Setters.Add(s3);
            // Despite the name, this thickness is used as the margin of the note paragraphs. Its
            // 16-unit sides and 30-unit top and bottom set notes apart from the 8/12 margins of
            // the normal paragraphs.
            Thickness titleBorder = new Thickness(16, 30, 16, 30);
            // The base pixel width for screenshots. The calls below scale it: 600 for full width,
            // 600 * 0.45 = 270, 600 / 2 = 300 (integer division) and 600 * 0.65 = 390.
            int contentWidth = 600;

            Paragraph p;
            p = CreateSmartParagraph($"Spanish Language Keyboard Layout", headingStyle, paragraphMargin, null);
            p.TextAlignment = TextAlignment.Center;
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|What is it?| Windows desktop and laptop computers come with a keyboard layout specific to the country where they are sold. So there are keyboard layouts for Spain and Latin American countries that include keys mapped to |ñ|, |¿|, |accented vowels|, etc. You can install and use the keyboard layout for any country and switch between keyboard layouts any time you want.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Why do I need it?| Some of the |{MembershipHelpers.NameTag(UserFriendlyNameTags.MembershipActivities)}| Apps ask you to enter Spanish words; having a Spanish Language keyboard will make this much easier.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Which Language Keyboard should I install?| You can install either the #Spanish Keyboard for Spain# or a Spanish Keyboard for any of the Spanish speaking Latin American countries (e.g. Mexico).", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Note|: If you have already installed the #Language Pack for Spain# and restarted Windows, you should already have the #Spanish Keyboard for Spain# installed. If you haven't installed the #Language Pack for Spain# you should do so now and then return here if, for some reason, you want to use a Spanish Keyboard for another country.", emphasisStyle, titleBorder, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"Keyboard Layouts", subheadingStyle, paragraphMargin, null);
            p.TextAlignment = TextAlignment.Center;
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Keyboard Layout for Spain|", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            // An empty paragraph is created only to carry the body style and margins. The framed
            // image is then added as its only inline, and this pattern repeats for each
            // screenshot.
            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            // Each call to GetImageContainer builds new Image and Border elements. WPF lets an
            // element have only one parent, so one container cannot be reused in two paragraphs.
            var container = GetImageContainer(contentWidth, Helpers.UriPackString + "Images/Spain-kbd.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Keyboard Layout for Latin American countries|", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth, Helpers.UriPackString + "Images/Latin-America-kbd.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|How to use Language Keyboard(s)|", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"You wont need to manually switch keyboards when you use the |{MembershipHelpers.NameTag(UserFriendlyNameTags.MembershipActivities)}| Apps; they will do it automatically for you in most cases.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"If you want to manually switch language keyboards, you can do so by clicking on the #Language Input# icon, shown below on the right side of the Taskbar. Or, you can press the Windows-Key and the Spacebar simultaneously.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            // The taskbar input screenshot is shown at 45% width, which is 270 pixels.
            container = GetImageContainer(contentWidth * 0.45, Helpers.UriPackString + "Images/input-switch.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"Installation Instructions for Latin American Keyboard", subheadingStyle, paragraphMargin, null);
            p.TextAlignment = TextAlignment.Center;
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"Here are the instructions for installing a #Spanish Language Pack for a Latin American country#. The actual Windows dialogs may look a bit different than the pictures shown below.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|1.| Open  Windows Settings: Click on the #Start Button#", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|2.| Then click on the #Settings (gear) Icon#.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth / 2, Helpers.UriPackString + "Images/Zero.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|3.| Click on #Time and Language#:", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth, Helpers.UriPackString + "Images/ONE.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|4.| Click on #Language#::", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth, Helpers.UriPackString + "Images/TWO.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|5.| Under #Preferred Languages# Click #Add a Preferred Language#:", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth, Helpers.UriPackString + "Images/THREE.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            // Steps 6 and 7 use the "-2" screenshots shown at 390 pixels. The language pack page
            // uses the other variants of these two images.
            p = CreateSmartParagraph($"|6.| Type in 'spanish' (6a) and select the Latin American country you want and click #Next# (6b):", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth * 0.65, Helpers.UriPackString + "Images/FIVE-2.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|7.| On the #Install language features# dialog make sure that #Basic typing# is checked and then check any other feature you want.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);
            // The note is placed directly after step 7, before that step's screenshot, and it uses
            // the emphasis style and wider margins.
            p = CreateSmartParagraph($"|Note|: unless you are at an advanced level, you should probably uncheck the option #Set as my display language# if it is checked.", emphasisStyle, titleBorder, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth * 0.65, Helpers.UriPackString + "Images/SIX-2.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|8.| Click #Install#.  You can now close this application. When the Language Pack finishes installing, you should restart Windows.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"When Windows has restarted, you can continue with this Setup program by clicking on its icon on the Desktop or on the Help Menu (under #DorreTor#).", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            // Restores the shared formatter state only after the last paragraph is built. Any
            // CreateSmartParagraph call placed after these two lines would run with delegation
            // turned off.
            SimpleInlineFormatter.DelegateFormatting = false;
            SimpleInlineFormatter.CustomInlineRequested -= SimpleInlineFormatter_CustomInlineRequested;
            return flowDoc;
        }
        /// <summary>
        /// Appends the language pack page: what the pack is and why it is needed, which pack to
        /// pick, two notes, and eight install steps with screenshots. Step 5 gets a framed aside.
        /// The setup matches the keyboard page, without the subheading style.
        /// </summary>
        public FlowDocument GetLanguagePackInstallInstructions(FlowDocument flowDoc, RequestNavigateEventHandler hyperlinkMethod)
        {
            SimpleInlineFormatter.DelegateFormatting = true;
            SimpleInlineFormatter.CustomInlineRequested += SimpleInlineFormatter_CustomInlineRequested;

            flowDoc.FontFamily = _defaultFontFamily;
            flowDoc.PagePadding = new Thickness(3.0);

            var reportStyle = GetReportStyle(14);
            Thickness paragraphMargin = new Thickness(8, 12, 8, 12);
            Style headingStyle = GetBasicStyle(BasicStyle.Heading);
            // The same maroon, italic, yellow-background emphasis style as the keyboard page. It
            // is built again here because each method creates its own styles.
            var emphasisStyle = GetReportStyle(13);
            Setter s = new Setter() { Property = Run.ForegroundProperty, Value = Brushes.Maroon };
            emphasisStyle.Setters.Add(s);
            Setter s2 = new Setter() { Property = Run.FontStyleProperty, Value = FontStyles.Italic };
            emphasisStyle.Setters.Add(s2);
            Setter s3 = new Setter() { Property = Run.BackgroundProperty, Value = Brushes.Yellow };
            emphasisStyle.Setters.Add(s3);
            Thickness titleBorder = new Thickness(16, 30, 16, 30);
            int contentWidth = 600;

            Paragraph p;
            p = CreateSmartParagraph($"Spanish Language Pack", headingStyle, paragraphMargin, null);
            p.TextAlignment = TextAlignment.Center;
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|What is it?| A Spanish Language Pack is a feature you install in Windows that supports such things as a #Keyboard layout# that supports all the alphabet characters used in Spanish, #text-to-speech# and #speech recognition# in Spanish.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Why do I need it?| Several of the |{MembershipHelpers.NameTag(UserFriendlyNameTags.MembershipActivities)}| apps use the #speech recognition# functionality of the Language Pack.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Which Language Pack do I install?| You should install the the Spanish Language Pack #for Spain#. There are other Language Packs for Spanish, for other countries, but they will not work with our Apps.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Note|: your selection of the Language Pack for #Spain# does not affect any Membership activities even if you prefer to exclusively learn and speak a version of Spanish from another country.", emphasisStyle, titleBorder, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Note|: when you install the Language Pack, it will install a #Keyboard Layout# for Spain. There is a separate Setup step for this purpose where you can decide if you want to use the Keyboard Layout for Spain or possibly a different one. ", emphasisStyle, titleBorder, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"Here are the instructions for installing the #Spanish Language Pack for Spain#. The actual Windows dialogs may look a bit different than the pictures shown below.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|1.| Open  Windows Settings: Click on the #Start Button#", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|2.| Then click on the #Settings (gear) Icon#.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            // The settings icon screenshot is shown at 600 / 2 = 300 pixels.
            var container = GetImageContainer(contentWidth / 2, Helpers.UriPackString + "Images/Zero.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|3.| Click on #Time and Language#:", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth, Helpers.UriPackString + "Images/ONE.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|4.| Click on #Language#::", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth, Helpers.UriPackString + "Images/TWO.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|5.| Under #Preferred Languages# Click #Add a Preferred Language#:", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);
            // This builds a framed aside that combines wrapped note text and a small screenshot in
            // one UI element. Flow content cannot hold a StackPanel directly, so the whole Border
            // is hosted in an InlineUIContainer below.
            Border b = new Border()
            {
                BorderBrush = Brushes.Maroon,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(6),
            };
            TextBlock tb = new TextBlock();
            tb.TextWrapping = TextWrapping.Wrap;
            // A fixed width of 600 * 0.65 = 390 pixels gives the TextBlock a limit to wrap at.
            tb.Width = contentWidth * 0.65;
            // A TextBlock takes inlines rather than paragraphs, so the marked-up note is formatted
            // straight into inlines with the emphasis style. The null last argument matches the
            // other calls here that pass no hyperlink handler.
            tb.Inlines.AddRange(SimpleInlineFormatter.GetFormattedTextWithLineBreaks("|Note|: if #Español (España)# is already in the list, select it and then select #Options# and download and install the Speech package. Then #go to Step 8#.", emphasisStyle, null));
            // Uses Helpers.GetImage directly rather than GetImageContainer. The image therefore
            // sits at 240 pixels with no 2-pixel maroon frame of its own, inside the aside's
            // 1-pixel border.
            var moreOptions = Helpers.GetImage(contentWidth * 0.4, Helpers.UriPackString + "Images/Es-options.png");
            StackPanel stack = new StackPanel() { Orientation = Orientation.Vertical };
            stack.Children.Add(tb);
            stack.Children.Add(moreOptions);
            b.Child = stack;
            container = new InlineUIContainer(b);
            // The aside's host paragraph uses the wider note margins and centers the framed block
            // in the page.
            p = CreateSmartParagraph("", reportStyle, titleBorder, null);
            p.Inlines.Add(container);
            p.TextAlignment = TextAlignment.Center;
            flowDoc.Blocks.Add(p);


            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth, Helpers.UriPackString + "Images/THREE.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            // Steps 6 and 7 here use FIVE.png and SIX.png. The keyboard page uses the "-2"
            // variants of these images.
            p = CreateSmartParagraph($"|6.| Type in 'spanish' (6a) and select #Español (España)# (6b) and click #Next# (6c):", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth * 0.65, Helpers.UriPackString + "Images/FIVE.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|7.| On the #Install language features# dialog select #Install language pack# and #Speech Recognition# and whatever else you want.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);
            p = CreateSmartParagraph($"|Note|: you should probably uncheck the option #Set as my display language# if it is checked.", emphasisStyle, titleBorder, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth * 0.65, Helpers.UriPackString + "Images/SIX.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|8.| Click #Install#.  You can now close this application. When the Language Pack finishes installing, you should restart Windows.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"When Windows has restarted, you can continue with this Setup program by clicking on its icon on the Desktop or on the Help Menu (under #DorreTor#).", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            SimpleInlineFormatter.DelegateFormatting = false;
            SimpleInlineFormatter.CustomInlineRequested -= SimpleInlineFormatter_CustomInlineRequested;
            return flowDoc;
        }
        /// <summary>
        /// Appends the sound device page: microphone advice, a one-column framed table of
        /// suggestions, and speaker and headphone advice. When docWidth is positive, it is used to
        /// center the table.
        /// </summary>
        public FlowDocument GetSoundDeviceInfo(FlowDocument flowDoc, double docWidth, RequestNavigateEventHandler hyperlinkMethod)
        {
            SimpleInlineFormatter.DelegateFormatting = true;
            SimpleInlineFormatter.CustomInlineRequested += SimpleInlineFormatter_CustomInlineRequested;

            flowDoc.FontFamily = _defaultFontFamily;
            flowDoc.PagePadding = new Thickness(3.0);

            var reportStyle = GetReportStyle(14);
            var subheadingStyle = GetReportStyle(18);
            Thickness paragraphMargin = new Thickness(8, 12, 8, 12);
            Style headingStyle = GetBasicStyle(BasicStyle.Heading);

            Paragraph p;
            p = CreateSmartParagraph("Speakers and a microphone are essential for your Membership Activities", headingStyle, paragraphMargin, null);
            p.TextAlignment = TextAlignment.Center;
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"Using Microphones in |{MembershipHelpers.NameTag(UserFriendlyNameTags.MembershipActivities)}| Apps", subheadingStyle, paragraphMargin, null);
            p.TextAlignment = TextAlignment.Center;
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Speech Recognition| several of the |{MembershipHelpers.NameTag(UserFriendlyNameTags.MembershipActivities)}| Apps are games that you control with your voice, speaking Spanish. These games are somewhat forgiving of 'foreign accents', but don't tolerate background noise well.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"When you are playing these games, which are a regular part of your Membership activities, you should be in a quiet room where you can't hear others talking or sound from a radio or TV.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"Even the noise from a fan or air-conditioner can interfere. Set up your space where you do your Membership activities accordingly. ", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"It's likely that your current microphone will work well with the |{MembershipHelpers.NameTag(UserFriendlyNameTags.MembershipActivities)}| Apps. Most people who have problems find that when they eliminate ambient noise as much as possible, the problems disappear. ", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"If you do think you need a better mic (after using the |{MembershipHelpers.NameTag(UserFriendlyNameTags.MembershipActivities)}| Apps for a while) and you aren't able to fix all the ambient noise issues, look for a #unidirectional# or #cardiod# or #noise-cancelling# mic. These can reduce problems with ambient noise.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            // The single column is fixed at 400 pixels. The margin math below centers the table
            // around that width.
            double tableWidth = 400;
            // The margin of 6 set here is always replaced by one of the two branches below.
            // CellSpacing 0 lets the borders of the two stacked cells meet with no gap.
            Table table = new Table() { Margin = new Thickness(6), CellSpacing = 0 };
            if (docWidth > 0)
            {
                // For docWidth = 800, left = (800 - 400) / 2 = 200 on each side. If docWidth is
                // under 400, left is 0, as a block margin cannot be negative.
                double left = Math.Max(0, (docWidth - tableWidth) / 2);
                table.Margin = new Thickness(left, 15, left, 15);  //left and right makes it centered horizontally
            }
            else
            {
                // With no usable docWidth (zero or negative), fixed 176-unit margins are used.
                // These center the 400-pixel column in an area 176 + 400 + 176 = 752 units wide.
                table.Margin = new Thickness(176, 15, 176, 15);  //left and right makes it centered horizontally
            }
            table.Columns.Add(new TableColumn() { Width = new GridLength(tableWidth, GridUnitType.Pixel) });
            Thickness cellP = new Thickness(6, 4, 6, 4);  //spacing around text in cells
            // Left edge 1 and the other edges 0.5. Where the two cells meet, their 0.5 bottom and
            // top edges add up to a 1-unit line.
            Thickness tableBorder = new Thickness(1, 0.5, 0.5, 0.5);
            // Builds exactly two rows, each in its own row group: row 0 is the yellow title cell
            // and row 1 is the bulleted list of suggestions.
            for (int i = 0; i < 2; i++)
            {
                TableRow row = new TableRow();
                TableRowGroup group = new TableRowGroup();
                TableCell c = new TableCell() { BorderBrush = Brushes.Maroon, BorderThickness = tableBorder };
                if (i == 0)
                {
                    //First row -- Title
                    p = CreateParagraph("", reportStyle, cellP);
                    p.Inlines.AddRange(SimpleInlineFormatter.GetFormattedTextWithLineBreaks($"|Some Microphone suggestions|: here are some that Members liked - #but don't go buy a new mic until# you've verified how well your current mic works with the Membership Apps.", reportStyle, null));
                    p.TextAlignment = TextAlignment.Left;
                    c.Background = Brushes.LightYellow;
                    c.Blocks.Add(p);
                }
                else if (i == 1)
                {
                    // Fixed display strings, each shown as one list item.
                    string[] items = new string[] {
                        "Cyber Acoustics CVL-1084 USB Desktop Microphone ($19)",
                        "Logitech Desktop Microphone LogitechModel:980463 ($20)" ,
                        "Nuance Dragon 13.0 USB Headset ($38)",
                        "Insignia™ -USB Microphone Model:NS-CBM19 ($40)",
                        "Talk Go USB Microphone ($50)"
                    };
                    // The list items go through CreateSmartList with circle markers, the body
                    // style and the paragraph margins. It is the only block in that cell.
                    var list = CreateSmartList(items.ToList(), TextMarkerStyle.Circle, reportStyle, paragraphMargin, 3);
                    c.Blocks.Add(list);
                }
                row.Cells.Add(c);
                group.Rows.Add(row);
                table.RowGroups.Add(group);
            }
            flowDoc.Blocks.Add(table);

            // An empty paragraph placed after the table only adds vertical space before the next
            // subheading.
            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"Using Speakers, headphones and earbuds with |{MembershipHelpers.NameTag(UserFriendlyNameTags.MembershipActivities)}| Apps", subheadingStyle, paragraphMargin, null);
            p.TextAlignment = TextAlignment.Center;
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"Many of your Membership activities involve watching videos (movies, TV series, etc.), sometimes with English or with Spanish sub-titles, sometimes without. You can watch these videos on your TV or on your computer.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"For example, #Netflix# is one of the best sources of videos because it offers many Spanish-Language films and TV shows, and they all come with sub-titles in various languages. When you have a #Netflix# account you can watch it on your TV and also on your computer.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"If the quality of your TV speakers or your computer speakers is poor, you may find it difficult to clearly hear Spanish speakers when they speak. If this is the case we recommend that you listen with headphones or earbuds.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"It's easy to connect headphones or earbuds to your computer. And for your TV you can set up headphones or earbuds that connect to your TV through a Bluetooth connection.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);
            
            SimpleInlineFormatter.DelegateFormatting = false;
            SimpleInlineFormatter.CustomInlineRequested -= SimpleInlineFormatter_CustomInlineRequested;
            return flowDoc;
        }
        /// <summary>
        /// Appends the Media Player page: what it is, why it is needed, and numbered
        /// troubleshooting steps with 300-pixel screenshots.
        /// </summary>
        public FlowDocument GetMediaPlayerInstructions(FlowDocument flowDoc, RequestNavigateEventHandler hyperlinkMethod)
        {
            SimpleInlineFormatter.DelegateFormatting = true;
            SimpleInlineFormatter.CustomInlineRequested += SimpleInlineFormatter_CustomInlineRequested;

            flowDoc.FontFamily = _defaultFontFamily;
            flowDoc.PagePadding = new Thickness(3.0);
            // A 2-unit thickness used as the margin of the empty spacer paragraphs that follow
            // each of the first four screenshots.
            Thickness unitImageBorder = new Thickness(2, 2, 2, 2);

            var reportStyle = GetReportStyle(14);
            Thickness paragraphMargin = new Thickness(8, 12, 8, 12);
            Style headingStyle = GetBasicStyle(BasicStyle.Heading);
            int contentWidth = 600;

            Paragraph p;
            p = CreateSmartParagraph($"Windows Media Player", headingStyle, paragraphMargin, null);
            p.TextAlignment = TextAlignment.Center;
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|What is it?| Windows Media Player is an optional component in Windows used to play audio and video files.  ", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Why do I need it?| Several of the |{MembershipHelpers.NameTag(UserFriendlyNameTags.MembershipActivities)}| Apps use the #Media Player# functionality to play audio files and some video files. In most cases this optional component is already installed.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"Here are instructions for troubleshooting a missing or non-functioning Windows Media Player. The actual Windows dialogs may look a bit different than the pictures shown below.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|1.| Open  Windows Settings: Click on the #Start Button#", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|2.| Then click on the #Settings (gear) Icon#.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            var container = GetImageContainer(contentWidth / 2, Helpers.UriPackString + "Images/mp1.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            // This empty paragraph has almost no margin, so it adds only a thin gap below the
            // screenshot before the next step.
            p = CreateSmartParagraph($"", reportStyle, unitImageBorder, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|3.| Then click on the #Apps# setting.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth / 2, Helpers.UriPackString + "Images/mp2.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, unitImageBorder, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|4.| Then #Apps and Features#...", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth / 2, Helpers.UriPackString + "Images/mp3.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, unitImageBorder, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|5.| Then #Optional Features# (shown in blue here)...", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth / 2, Helpers.UriPackString + "Images/mp4.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, unitImageBorder, null);
            flowDoc.Blocks.Add(p);

            // Steps 6a to 6c have no screenshot between them. A single image after 6c covers all
            // three.
            p = CreateSmartParagraph($"|6a.| Look in the list of Optional Features for |Windows Media Player|, or start typing 'Wi' to find it more quickly.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|6b.| If you find it, you can click on it and then select |Uninstall|. Then you can re-install it. This may repair it if it is damaged.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|6c.| If you didn't find |Windows Media Player| (or you unistalled it in the previous step), select |Add a feature|, scroll down to find |Windows Media Player|, select it and install it.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth / 2, Helpers.UriPackString + "Images/mp5.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            SimpleInlineFormatter.DelegateFormatting = false;
            SimpleInlineFormatter.CustomInlineRequested -= SimpleInlineFormatter_CustomInlineRequested;
            return flowDoc;
        }
        /// <summary>
        /// Appends the microphone page: what a microphone is for, why it is needed, and numbered
        /// settings steps with screenshots, followed by four "~" prefixed tips.
        /// </summary>
        public FlowDocument GetMicrophoneInstructions(FlowDocument flowDoc, RequestNavigateEventHandler hyperlinkMethod)
        {
            SimpleInlineFormatter.DelegateFormatting = true;
            SimpleInlineFormatter.CustomInlineRequested += SimpleInlineFormatter_CustomInlineRequested;

            flowDoc.FontFamily = _defaultFontFamily;
            flowDoc.PagePadding = new Thickness(3.0);

            var reportStyle = GetReportStyle(14);
            Thickness paragraphMargin = new Thickness(8, 12, 8, 12);
            Style headingStyle = GetBasicStyle(BasicStyle.Heading);
            int contentWidth = 600;

            Paragraph p;
            p = CreateSmartParagraph($"Microphone", headingStyle, paragraphMargin, null);
            p.TextAlignment = TextAlignment.Center;
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|What is it?| Allows your computer to capture your voice as an input. ", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|Why do I need it?| Several of the |{MembershipHelpers.NameTag(UserFriendlyNameTags.MembershipActivities)}| Apps use the #speech recognition# functionality so they need an enabled microphone. Ideally, the microphone captures your voice well and doesn't capture much ambient noise.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            // This is the only paragraph in the file built with the caller's RequestNavigate
            // handler rather than null. Its text contains the @...=...^ marker, so this paragraph
            // depends on the handler supplied by the caller.
            p = CreateSmartParagraph($"|What if I don't have a microphone or mine isn't working properly?| If you don't have a microphone, you will need to @buy one=buymic^ and follow its setup instructions. If you're not sure whether you have a microphone or your microphone doesn't seem to be working properly, read the instructions below.", reportStyle, paragraphMargin, hyperlinkMethod);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"Here are instructions for troubleshooting a missing or non-functioning microphone. The actual Windows dialogs may look a bit different than the pictures shown below.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|1.| Open  Windows Settings: Click on the #Start Button#", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|2.| Then click on the #Settings (gear) Icon#.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"", reportStyle, paragraphMargin, null);
            var container = GetImageContainer(contentWidth / 2, Helpers.UriPackString + "Images/Zero.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|3.| Click on #System#:", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            // The microphone steps use their own "-m" screenshots, at 600, 300 and 600 pixels for
            // steps 3, 4 and 5.
            container = GetImageContainer(contentWidth, Helpers.UriPackString + "Images/ONE-m.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|4.| Click on #Sound#::", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth * 0.5, Helpers.UriPackString + "Images/TWO-m.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"|5.| Under the #Input# section are several settings that may help you:", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph("", reportStyle, paragraphMargin, null);
            container = GetImageContainer(contentWidth, Helpers.UriPackString + "Images/THREE-m.png");
            p.Inlines.Add(container);
            flowDoc.Blocks.Add(p);

            // The "~" prefix on these four tips is the same marker used by PostUserInstrucion.
            p = CreateSmartParagraph($"~ If under |Choose your input device| you see #no input devices found# then you should click the #Troubleshoot# button and follow the instructions you receive.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"~ If under |Choose your input device| you see a device listed, then click on the #device properties# link and check the property settings.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"~ If your mic is still not functioning properly, click on the #Troubleshoot# button and follow the instructions you receive.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            p = CreateSmartParagraph($"~ Finally, if your mic is still not functioning properly, click on these links on the right side of the page: #Setting up a microphone#, #Fixing sound problems# and #Get help#.", reportStyle, paragraphMargin, null);
            flowDoc.Blocks.Add(p);

            SimpleInlineFormatter.DelegateFormatting = false;
            SimpleInlineFormatter.CustomInlineRequested -= SimpleInlineFormatter_CustomInlineRequested;
            return flowDoc;
        }
        /// <summary>
        /// Loads the image at the given width through Helpers.GetImage and frames it with a 2-pixel
        /// maroon border. It returns the result wrapped in an InlineUIContainer so it can be added
        /// to a paragraph's Inlines.
        /// </summary>
        private InlineUIContainer GetImageContainer(double width, string path)
        {
            Image im = Helpers.GetImage(width, path);
            Border b = new Border()
            {
                BorderBrush = Brushes.Maroon,
                BorderThickness = new Thickness(2, 2, 2, 2),
                Child = im
            };
            // A new container and Border are made on every call. Each one can have only one
            // parent, which is why callers ask for a fresh one per paragraph.
            return new InlineUIContainer(b);
        }
    }
}
