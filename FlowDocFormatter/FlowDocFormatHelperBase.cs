/*
 * Builds WPF flow-document content such as paragraphs, lists, tables, symbol runs, image buttons
 * and inline styles, and most of the helpers are static so derived classes can call them directly.
 * Marked-up text goes through SimpleInlineFormatter, which turns a string into a list of inlines:
 * the "smart" methods use it, while the plain ones wrap the text in a single Run. Styles come from
 * two sources: GetBasicStyle builds them in code from the BasicStyle enum, and GetStyle looks most
 * FlowDocStyle values up by resource key, first in the application and then in the window given to
 * the constructor. GetMiscellaneousDoc briefly hooks a static formatter event so that inlines
 * whose text begins with "UFN" are replaced through the virtual GetNameFromTag and GetMajorName,
 * which subclasses can override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MembershipServicesClient;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using InlineFormatter;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using ConversationBase;

namespace FlowDocFormatter
{
	public class FlowDocFormatHelperBase
	{
		/// <summary>
		/// Keys for GetBasicStyle, which builds a style in code for every one of these values; the
		/// order of the values does not affect which style is produced.
		/// </summary>
		public enum BasicStyle
		{
			Text,
			Title,
			Heading1,
			Heading1Emphasis,
			Heading2,
			Button1,
			Button2,
			ItalicText,
			BoldText,
			WhiteOnBlue,
			LightEmphasis,
			Heading3,
			SmallText,
			TinyFont,
			Heading4,
			TextHighlight,
			Underline,
			Whispered,
			TableColHeaderStyle,
			AppName,
			Heading
		}

		/// <summary>
		/// A comma-separated family name acts as a fallback list, so later names are used for
		/// glyphs the first family cannot supply.
		/// </summary>
		protected FontFamily _defaultFontFamily;
		protected FontFamily _dictionaryDisplayFontFamily;
		/// <summary>
		/// Second place FindInlineStyle searches, after the application resources; set once in the
		/// constructor and never replaced.
		/// </summary>
		protected readonly Window _styleResources;

		/// <summary>
		/// Static, so it is shared by every instance and reassigned each time any instance is
		/// constructed.
		/// </summary>
		protected static SolidColorBrush _translationCellForegroundHidden;

		public FlowDocFormatHelperBase(Window windowStyleResources)
		{
			// A null argument falls back to the main window that exists at construction time.
			if (windowStyleResources == null)
				windowStyleResources = Application.Current.MainWindow;
			_styleResources = windowStyleResources;

			_defaultFontFamily = new FontFamily("Segoe UI, Tahoma, Global User Interface");
			_dictionaryDisplayFontFamily = new FontFamily("Segoe UI, Tahoma, Global User Interface");
			// Brushes.Transparent is a shared system brush, and Freeze on it leaves it frozen, so
			// it can be used from any thread.
			_translationCellForegroundHidden = Brushes.Transparent;
			_translationCellForegroundHidden.Freeze();
		}

		// Used to get the name of the software platform in non-verbose cases like bulletpoints
		public static string METHOD { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppMethod) + "|"; } }
		/// <summary>
		/// Each of these getters calls MembershipHelpers.NameTag on every read and wraps the result
		/// in pipe characters on both sides; the result is not cached, so a changed tag value shows
		/// on the next read.
		/// </summary>
		public static string TUTORIAL { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppTutorial) + "|"; } }
		public static string TUTORIAL_SHORT { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppTutorialShort) + "|"; } }
		public static string APPNAME { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppNameLong) + "|"; } }
		public static string APPNAME_SHORT { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppNameShort) + "|"; } }
		public static string APPNAME_MEDIUM { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppNameMedium) + "|"; } }
		public static string MEMBERSHIP { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppMembership) + "|"; } }
		public static string MEMBERSHIP_SHORT { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppMembershipShort) + "|"; } }
		public static string COMPANY { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppCompany) + "|"; } }
		public static string FLASHCARDS { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.FlashCards) + "|"; } }
		public static string VOICES { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.Voices) + "|"; } }
		public static string NATURAL_LEARNING { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.NaturalLearning) + "|"; } }
		public static string PRECISE_STUDY { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.PreciseStudy) + "|"; } }
		public static string PORTAL { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.VoicesPortal) + "|"; } }
		public static string APOLINAR { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppApolinar) + "|"; } }
		public static string AGUAVIVA { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppAgua) + "|"; } }
		public static string QUINCETROZOS { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppQuince) + "|"; } }
		public static string SONRIE { get { return "|" + MembershipHelpers.NameTag(UserFriendlyNameTags.AppSonrie) + "|"; } }
		/// <summary>
		/// Returns the membership language, or "Spanish" when that value is null; unlike the
		/// properties above it is not wrapped in pipes.
		/// </summary>
		public static string LANGUAGE { get { return MembershipHelpers.Language ?? "Spanish"; } }

		// This is used in overrides to change the name for different databases
		public virtual Run GetMajorName(string text, double fontSize)
		{
			// Base rendering of a name: italic, demi-bold and blue at the caller's font size,
			// usually the size the formatter reports for the surrounding text.
			return new Run(text) { FontStyle = FontStyles.Italic, FontWeight = FontWeights.DemiBold, Foreground = Brushes.Blue, FontSize = fontSize };
		}

		public void SimpleInlineFormatter_CustomInlineRequested(object sender, InlineFormatterInlineRequestedArgs e)
		{
			// StartsWith here is case-sensitive, so only text beginning with the exact prefix
			// "UFN" is replaced; a null Text would throw before either branch runs.
			if(e.Text.StartsWith("UFN"))
			{
				e.SuppliedInline = GetMajorName(GetNameFromTag(e.Text), e.FontSize);
				return;
			}
			// Any other text is handed back, and the formatter is told to produce the inline
			// itself from the source text.
			e.RequesterDefersToSource = true;
		}
		// This is used in overrides to change the name for different databases
		public virtual string GetNameFromTag(string text)
		{
			// The base version returns the tag unchanged, so without an override the replacement
			// run shows the raw "UFN..." text in the GetMajorName style.
			return text;
		}

		protected static Hyperlink GetTextHyperlink(string hyperlinkText, string tag, Style style)
		{
			// The link target is a fixed base URI with the tag appended as its path, and the
			// visible text is one run in the given style.
			return new Hyperlink(CreateInline(hyperlinkText, style)) { NavigateUri = new Uri("http://www.DorreTor.com/" + tag) };
		}
		protected static Inline CreateInline(string text, Style style)
		{
			// No inline formatting is applied here; the text appears exactly as given.
			var insert = new Run(text) { Style = style };
			return insert;
		}


		#region Conjugation/Miscellaneous
		// This method creates the FlowDocument for the Conjugation/Miscellaneous window as well as from a list of strings
		public FlowDocument GetMiscellaneousDoc(FlowDocument flowDoc, List<string> items, string title)
		{
			var topMargin8 = new Thickness(0d, 8d, 0d, 3d);
			var itemMargin = new Thickness(28d, 8d, 28d, 8d);
			// The title below uses Heading3 and a plain run, while each item goes through the
			// formatter with this 13-point report style.
			var itemStyle = GetReportStyle(13); // This one handles Miscellaneous paragraph text

			flowDoc.FontFamily = _defaultFontFamily;

			// The formatter settings are static, so they are switched on only while this document
			// is being built and switched off again below; each call adds its handler here and
			// removes it after the items are built.
			InlineFormatter.SimpleInlineFormatter.DelegateFormatting = true;
			InlineFormatter.SimpleInlineFormatter.CustomInlineRequested += SimpleInlineFormatter_CustomInlineRequested;

			// CreateParagraph does not run the formatter, so markup in the title appears
			// literally.
			var para = CreateParagraph(title, GetBasicStyle(BasicStyle.Heading3), topMargin8);
			flowDoc.Blocks.Add(para);

			// Each string becomes its own paragraph with 28-unit side margins and 8-unit top and
			// bottom margins; an empty list yields a document with only the title.
			foreach (var text in items)
			{
				para = CreateSmartParagraph(text, itemStyle, itemMargin);
				flowDoc.Blocks.Add(para);
			}

			// Restoring these before returning keeps the handler from affecting formatter calls
			// made later by other code.
			InlineFormatter.SimpleInlineFormatter.DelegateFormatting = false;
			InlineFormatter.SimpleInlineFormatter.CustomInlineRequested -= SimpleInlineFormatter_CustomInlineRequested;

			// Alignment is set on the whole document after the blocks are added; blocks that do
			// not set their own alignment inherit it.
			flowDoc.TextAlignment = TextAlignment.Left;

			return flowDoc;
		}
		#endregion


		#region Static FlowDocFormatHelper members
		// These methods are used to access the styles located in BasicStyleResources.xaml
		protected static Thickness GetDefaultPrintParagraphMargin()
		{
			// Thickness values are in left, top, right, bottom order: a narrow left edge with more
			// space above than below.
			return new Thickness(4d, 12d, 12d, 6d);
		}

		protected static Thickness GetDefaultParagraphMargin()
		{
			// Symmetric 12-unit side margins with 6 units above and below.
			return new Thickness(12d, 6d, 12d, 6d);
		}

		public static Run GetDefaultBulletPoint(double fontSize = 11d)
		{
			// The run's text is drawn in the Wingdings font instead of the document font, so the
			// character must not be restyled with another family.
			return new Run("l") { FontFamily = new FontFamily("Wingdings"), FontSize = fontSize };
		}

		public static Run GetColoredCheckmark(double fontSize = 11d, bool inBox = true, Brush brush = null)
		{
			var check = "ü";
			// inBox chooses the second Wingdings character instead of the first; both are drawn
			// with the same font, size and brush.
			if(inBox) check = "þ";
			// A null brush becomes a new, unfrozen black brush on every call.
			if (brush == null) brush = new SolidColorBrush(Colors.Black);
			return new Run(check) { FontFamily = new FontFamily("Wingdings"), FontSize = fontSize, Foreground = brush };
		}

		public static List<Run> GetDotItemSeparator(double fontSize = 11d)
		{
			// Only the middle run gets the Wingdings font and size; the two spaces keep the
			// surrounding paragraph's font.
			return new List<Run> { new Run(" "),
				new Run("w") { FontFamily = new FontFamily("Wingdings"), FontSize = fontSize }, new Run(" ") };
		}

		protected Style FindInlineStyle(string name)
		{
			// We always search the application first for styles, then the window that was passed to the constructor
			Style style = Application.Current.TryFindResource(name) as Style;
			// The application resources are searched first, so an application-level style with the
			// same key hides the window's style.
			if (style == null) { style = _styleResources.TryFindResource(name) as Style; }
			if (style != null)
				return style;

			// When neither lookup finds a style, an empty Inline style is returned so callers
			// never get null; the text then keeps its inherited formatting.
			return new Style(typeof(Inline));
		}

		public static string GetVoicesStyleKey(FlowDocStyle name)
		{
			// Gives the resource key that GetStyle uses for the same value, except that GetStyle
			// builds InfoPainItem in code; the two switches must be kept in step when values are
			// added.
			switch (name)
			{
				case FlowDocStyle.InfoPainHeader:
				case FlowDocStyle.Header1:
					return "Inline_InfoPainHeader";
				case FlowDocStyle.InfoPainItem: return "Inline_InfoPainItem";
				case FlowDocStyle.InfoPainItemValue: return "Inline_InfoPainItemValue";
				case FlowDocStyle.DictionaryTitle: return "Inline_DictionaryTitle";
				case FlowDocStyle.DictionaryTitleSmall: return "Inline_DictionaryTitleSmall";
				case FlowDocStyle.DictionaryHeader: return "Inline_DictionaryHeader";
				case FlowDocStyle.DictionaryItem: return "Inline_DictionaryItem";
				case FlowDocStyle.DictionaryTranslation: return "Inline_DictionaryTranslation";
				case FlowDocStyle.DictionaryPartOfSpeech: return "Inline_DictionaryPartOfSpeech";
				case FlowDocStyle.DictionaryDialect: return "Inline_DictionaryDialect";
				case FlowDocStyle.HistoryItem: return "Inline_HistoryItem";
				case FlowDocStyle.HistoryTitle:
				// This is for the History page
				case FlowDocStyle.Header2:
					return "Inline_HistoryTitle";
				case FlowDocStyle.HistoryTranslation: return "Inline_HistoryTranslation";
				case FlowDocStyle.HistoryText: return "Inline_HistoryText";
				case FlowDocStyle.LessonHistoryItem: return "Inline_LessonHistoryItem";
				case FlowDocStyle.LessonHistoryWord: return "Inline_LessonHistoryWord";
				default:
					// Any FlowDocStyle value not listed above, rather than falling back to a
					// default key.
					throw new ArgumentOutOfRangeException("name");
			}
		}
		protected internal Style GetStyle(FlowDocStyle name)
		{
			// Header1 and Header2 share the InfoPainHeader and HistoryTitle resources, so changing
			// those resources changes both names.
			switch(name)
			{
				case FlowDocStyle.InfoPainHeader:
				case FlowDocStyle.Header1:
					return FindInlineStyle("Inline_InfoPainHeader");
				case FlowDocStyle.InfoPainItem:
					// InfoPainItem is the one value built in code instead of being looked up:
					// 12-point white text on a dark red background, with frozen brushes.
					var style = new Style(typeof(Inline));
					var setter = new Setter(TextElement.FontSizeProperty, 12d);
					style.Setters.Add(setter);
					setter = new Setter(TextElement.ForegroundProperty, WpfUIHelpers.GetFrozenBrush(Color.FromRgb(255, 255, 255)));
					style.Setters.Add(setter);
					setter = new Setter(TextElement.BackgroundProperty, WpfUIHelpers.GetFrozenBrush(Color.FromRgb(128, 0, 0)));
					style.Setters.Add(setter);
					return style;
				case FlowDocStyle.InfoPainItemValue: return FindInlineStyle("Inline_InfoPainItemValue");
				case FlowDocStyle.DictionaryTitle: return FindInlineStyle("Inline_DictionaryTitle");
				case FlowDocStyle.DictionaryTitleSmall: return FindInlineStyle("Inline_DictionaryTitleSmall");
				case FlowDocStyle.DictionaryHeader: return FindInlineStyle("Inline_DictionaryHeader");
				case FlowDocStyle.DictionaryItem: return FindInlineStyle("Inline_DictionaryItem");
				case FlowDocStyle.DictionaryTranslation: return FindInlineStyle("Inline_DictionaryTranslation");
				case FlowDocStyle.DictionaryPartOfSpeech: return FindInlineStyle("Inline_DictionaryPartOfSpeech");
				case FlowDocStyle.DictionaryDialect: return FindInlineStyle("Inline_DictionaryDialect");

				case FlowDocStyle.HistoryItem: return FindInlineStyle("Inline_HistoryItem");
				case FlowDocStyle.HistoryTitle:
					// This is for the History page
				case FlowDocStyle.Header2: return FindInlineStyle("Inline_HistoryTitle");
				case FlowDocStyle.HistoryTranslation: return FindInlineStyle("Inline_HistoryTranslation");
				case FlowDocStyle.HistoryText: return FindInlineStyle("Inline_HistoryText");
				case FlowDocStyle.LessonHistoryItem: return FindInlineStyle("Inline_LessonHistoryItem");
				case FlowDocStyle.LessonHistoryWord: return FindInlineStyle("Inline_LessonHistoryWord");
				default: throw new ArgumentOutOfRangeException("name");
			}
		}

		protected static Paragraph CreateSmartParagraph(string text, Style style, Thickness margin, System.Windows.Navigation.RequestNavigateEventHandler hyperlinkMethod = null)
		{
			var para = new Paragraph();
			// A null text still returns a paragraph, empty but carrying the margin.
			if (text != null)
			{
				// The formatter returns the whole inline list, including line breaks, and all of
				// it goes into one paragraph.
				var ilist = SimpleInlineFormatter.GetFormattedTextWithLineBreaks(text, style, hyperlinkMethod);
				para.Inlines.AddRange(ilist);
			}

			para.Margin = margin;

			return para;
		}

		// This method is used when I want text to be converted from one font size to another in this method
		// Used when converting superscripts - not used in the scenario where I wanted to just reduce a list of paragraphs
		protected static List<Paragraph> CreateSmartParagraphList(string text, Style style, Thickness margin, double embeddedParagraphHeight, System.Windows.Navigation.RequestNavigateEventHandler hyperlinkMethod = null)
		{
			var paraList = new List<Paragraph>();

			Paragraph para;
			// The formatter marks split points with inlines whose Tag is "ConvertToParagraph"; the
			// marker itself is left out of every paragraph.
			var inlineList = SimpleInlineFormatter.GetFormattedTextWithLineBreaks(text, style, hyperlinkMethod);

			// The last paragraph keeps the initial paragraph margin, the split paragraphs get the middle paragraph margins
			var modifiedMargin = new Thickness(margin.Left, 0, margin.Right, 0);

			// Index of the first inline not yet placed in a paragraph. For inlines A, B, M, C, M,
			// D where M is a marker: at i = 2 the paragraph takes A and B (start 0, count 2) and
			// currentStart becomes 3; at i = 4 it takes C (start 3, count 1); the tail then takes
			// D.
			var currentStart = 0;
			for (var i = 0; i < inlineList.Count; i++)
			{
				// Tag is compared through ToString, so any tag object whose text is
				// "ConvertToParagraph" counts as a split point.
				if (inlineList[i].Tag != null && inlineList[i].Tag.ToString() == "ConvertToParagraph")
				{
					// we have one or more inlines that need to be converted into a paragraph
					para = new Paragraph();
					// Two markers next to each other give a count of zero, which adds an empty
					// paragraph.
					para.Inlines.AddRange(GetSubsetOfInlines(currentStart, i - currentStart, inlineList));
					para.Margin = modifiedMargin;
					para.FontSize = embeddedParagraphHeight;
					// Skipping past i keeps the marker inline out of the next paragraph.
					currentStart = i + 1;
					paraList.Add(para);
				}
			}

			// We always get the tail of the inlinelist that doesn't end with a conversion to a new paragraph
			para = new Paragraph();
			// When the last inline is a marker the count here is zero, but an empty final
			// paragraph is still added; it alone keeps the caller's full margin and its font size
			// is not changed.
			para.Inlines.AddRange(GetSubsetOfInlines(currentStart, inlineList.Count - currentStart, inlineList));
			para.Margin = margin;
			paraList.Add(para);
			return paraList;
		}

		// Helper method of above method
		private static List<Inline> GetSubsetOfInlines(int start, int count, List<Inline> inlines)
		{
			// The inlines are the same objects as in the source list, not copies.
			var subsetOfInlines = new List<Inline>();
			// This copies at most count inlines starting at start; a count of zero or less copies
			// none.
			for (var i = start; i < inlines.Count && count > 0; i++)
			{
				subsetOfInlines.Add(inlines[i]);
				// Stops once count items are gathered; if start plus count runs past the end, the
				// loop ends at the list end and fewer items are returned.
				if (subsetOfInlines.Count == count)
					break;
			}
			return subsetOfInlines;
		}

		protected Paragraph CreateSmartParagraph(string text, FlowDocStyle style, Thickness margin, System.Windows.Navigation.RequestNavigateEventHandler hyperlinkMethod = null)
		{
			// Resolves the style first, so an unlisted FlowDocStyle throws
			// ArgumentOutOfRangeException before any paragraph is made.
			var st = GetStyle(style);
			return CreateSmartParagraph(text, st, margin, hyperlinkMethod);
		}

		protected static Paragraph CreateParagraph(string text, Style style, Thickness margin)
		{
			var para = new Paragraph();
			// The style sits on the run, not on the paragraph, so inlines added to this paragraph
			// later do not inherit it.
			var run = new Run(text) { Style = style };

			para.Inlines.Add(run);
			para.Margin = margin;

			return para;
		}

		protected static Paragraph CreateParagraph(string text, Thickness margin)
		{
			var para = new Paragraph();
			// No style is set, so the run takes its formatting from the paragraph and document.
			var run = new Run(text);

			para.Inlines.Add(run);
			para.Margin = margin;

			return para;
		}

		public static InlineUIContainer GetInlineButton(string tag, string buttonImageNormalFile, string buttonImageMouseoverFile, int imageWidth, MouseButtonEventHandler buttonClickHandler)
		{
			// The image source is set by style setters, not directly on the image, so the trigger
			// below can swap it; a source set locally would take precedence over the trigger.
			var st = new Style { TargetType = typeof(System.Windows.Controls.Image) };
			var setter = new Setter { Property = System.Windows.Controls.Image.SourceProperty, Value = GetBitmapImage(buttonImageNormalFile) };
			st.Setters.Add(setter);
			// While the pointer is over the image, the mouseover bitmap replaces the normal one;
			// when it leaves, the normal source returns.
			var trigger = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
			setter = new Setter { Property = System.Windows.Controls.Image.SourceProperty, Value = GetBitmapImage(buttonImageMouseoverFile) };
			trigger.Setters.Add(setter);
			st.Triggers.Add(trigger);

			// Create the image with the style
			var img = new System.Windows.Controls.Image { Style = st, Width = imageWidth, Tag = tag };
			// The preview event tunnels, so the handler runs before bubbling handlers of the same
			// click; the Tag lets one shared handler tell buttons apart.
			img.PreviewMouseLeftButtonDown += buttonClickHandler;
			// The image has to be hit-test visible to receive the mouse events that drive both the
			// trigger and the click handler.
			img.IsHitTestVisible = true;

			// Return the image in an UIContainer
			return new InlineUIContainer(img);
		}

		protected static BitmapImage GetBitmapImage(string imageFile)
		{
			// Get the image path
			var logo = new BitmapImage();
			logo.BeginInit();
			// UriSource must be set between BeginInit and EndInit; new Uri requires an absolute
			// path or URI and throws UriFormatException on a relative one.
			logo.UriSource = new Uri(imageFile);
			logo.EndInit();
			// Freezing makes the bitmap read-only, so the same instance can be shared by both
			// style setters and used across threads.
			logo.Freeze();
			return logo;
		}

		protected Paragraph GetBulletPointParagraph(string text, Style style, Thickness margin, System.Windows.Navigation.RequestNavigateEventHandler hyperlinkMethod)
		{
			// The empty styled run created here stays as the first inline, ahead of the bullet.
			var para = CreateParagraph(string.Empty, style, margin);
			// The bullet is fixed at 10 points whatever the style's font size, followed by a plain
			// space run.
			para.Inlines.Add(GetDefaultBulletPoint(10));
			para.Inlines.Add(new Run(" "));
			// Unlike CreateSmartParagraph, text is not null-checked here before being handed to
			// the formatter.
			var inlineList = SimpleInlineFormatter.GetFormattedTextWithLineBreaks(text, style, hyperlinkMethod);
			para.Inlines.AddRange(inlineList);
			return para;
		}

		protected static List CreateList(IList<string> list, TextMarkerStyle markerStyle, Style style, Thickness itemMargin)
		{
			// Every list gets a fixed 18-unit margin on all sides, and the item text is not run
			// through the formatter.
			var ls = new List { MarkerStyle = markerStyle, Margin = new Thickness(18) };
			foreach (var i in list)
			{
				// Each string becomes one run in one paragraph inside its own list item.
				var item = new Paragraph(new Run(i) { Style = style }) { Margin = itemMargin };
				var li = new ListItem(item);
				ls.ListItems.Add(li);
			}
			return ls;
		}

		protected static List CreateSmartList(IList<string> list, TextMarkerStyle markerStyle, Style style, Thickness itemMargin, int listMargin = 3)
		{
			// The integer margin applies to all four sides; the default of 3 added to an item
			// margin of (12, 6, 12, 6) gives a list margin of (15, 9, 15, 9).
			return CreateSmartList(list, markerStyle, style, itemMargin, new Thickness(listMargin));
		}

		protected static List CreateSmartList(IList<string> list, TextMarkerStyle markerStyle, Style style, Thickness itemMargin, Thickness listMargin)
		{
			// We use the total as the list margin
			var totalMargin = new Thickness(itemMargin.Left + listMargin.Left, itemMargin.Top + listMargin.Top, itemMargin.Right + listMargin.Right, itemMargin.Bottom + listMargin.Bottom);

			// Each side adds the item margin and the list margin, so the list is inset by both
			// while each paragraph also keeps its own item margin.
			var ls = new List { MarkerStyle = markerStyle, Margin = totalMargin };
			foreach (var i in list)
			{
				var par = new Paragraph();
				// No hyperlink handler is passed, so these items are formatted without one.
				var ilist = SimpleInlineFormatter.GetFormattedTextWithLineBreaks(i, style, null);
				par.Inlines.AddRange(ilist);
				par.Margin = itemMargin;
				var li = new ListItem(par);
				ls.ListItems.Add(li);
			}
			return ls;
		}
		#endregion


		protected Line GetLine(double thickness, double x1, double y1, double x2, double y2, Brush brush)
		{
			// Coordinates are relative to the Line shape itself, in the order x1, y1 to x2, y2.
			return new Line { StrokeThickness = thickness, Stroke = brush, X1 = x1, X2 = x2, Y1 = y1, Y2 = y2 };
		}


		#region Basic styles
		/// <summary>
		/// This is a very basic style - in most cases you will want to use another style
		/// with more formatting options included like the style used above
		/// </summary>
		/// <param name="fontSize"></param>
		/// <returns></returns>
		public static Style GetBasicReportStyle(double fontSize)
		{
			// A new family and style are built on each call; the setters cover only size and
			// family and leave color and weight inherited.
			var fontFamily = new FontFamily("Segoe UI, Tahoma, Global User Interface");

			// Targeting Inline lets the style be applied to runs and other inline elements.
			var style = new Style(typeof(Inline));
			var setter = new Setter { Property = TextElement.FontSizeProperty, Value = fontSize };
			style.Setters.Add(setter);
			setter = new Setter { Property = TextElement.FontFamilyProperty, Value = fontFamily };
			style.Setters.Add(setter);
			return style;
		}

		protected Style GetReportStyle(double fontSize)
		{
			// Instance wrapper with the same result as the static method.
			return GetBasicReportStyle(fontSize);
		}
		#endregion


		#region Table
		/// <summary>
		/// This is the only public member that needs to be called to created the basic table, after that the user can set the
		/// style of the entire table if they want something different
		/// </summary>
		/// <param name="tableData"></param>
		/// <param name="columnWidths"></param>
		/// <returns></returns>
		protected Table GetFormattedTable(string[,] tableData, List<GridLength> columnWidths, int rowToHighlight = -1, System.Windows.Navigation.RequestNavigateEventHandler hyperlinkMethod = null)
		{
			// Body cells use the 12-point Text style; row 0 uses the bold 15-point dark red header
			// style.
			var cellStyle = GetBasicStyle(BasicStyle.Text);
			var headerCellStyle = GetBasicStyle(BasicStyle.TableColHeaderStyle);

			// Zero cell spacing makes the 0.5-unit maroon cell borders touch each other.
			var table = new Table { Margin = new Thickness(6), CellSpacing = 0 };

			// Create the cell padding
			var cellPadding = new Thickness(6, 4, 6, 4);

			// Create the columns with the given widths
			for (var i = 0; i < columnWidths.Count; i++)
			{
				// Columns come only from columnWidths, while cells come from the array's second
				// dimension; the two counts are not checked against each other.
				var col = new TableColumn { Width = columnWidths[i] };
				table.Columns.Add(col);
			}

			// Row 0 of the array is always treated as the header row.
			for (var i = 0; i < tableData.GetLength(0); i++)
			{
				var tableRow = new TableRow();
				// Each row gets its own row group, so the table has one group per data row.
				var tableRowGroup = new TableRowGroup();

				var paragraph = new Paragraph();
				// These placeholders are replaced for every cell below, so no block is ever added
				// to two cells.
				var blockUiContainer = new BlockUIContainer();

				for (var j = 0; j < tableData.GetLength(1); j++)
				{
					var tableCell = new TableCell { BorderBrush = Brushes.Maroon, BorderThickness = new Thickness(0.5) };
					// Row 0 formats its cells with GetFormattedText rather than the line-break
					// variant.
					var style = i == 0 ? headerCellStyle : cellStyle;
					var ilist = SimpleInlineFormatter.GetFormattedText(tableData[i, j], style, hyperlinkMethod);

					// Handle the Header row in a separate manner
					if (i == 0)
					{
						// Add a BlockUIContainer to keep the text from wrapping down the number of lines needed
						blockUiContainer = new BlockUIContainer { Margin = new Thickness(3, 6, 3, 3) };
						var textBlock = new System.Windows.Controls.TextBlock();
						textBlock.Inlines.AddRange(ilist);
						textBlock.TextAlignment = TextAlignment.Center;
						textBlock.VerticalAlignment = VerticalAlignment.Center;
						textBlock.TextWrapping = TextWrapping.Wrap;
						blockUiContainer.Child = textBlock;
					}
					else
					{
						// The padding becomes the paragraph's margin, and the empty styled run
						// from CreateParagraph stays ahead of the cell text.
						paragraph = CreateParagraph(string.Empty, style, cellPadding);
						paragraph.Inlines.AddRange(ilist);
					}

					// For now hardcode a background color for the cells with data in them
					switch (j)
					{
						// Zero-based columns 2, 4, 6 and 8 are shaded; in a ten-column table that
						// is the third, fifth, seventh and ninth column, and columns beyond 8 are
						// never shaded.
						case 2:
						case 4:
						case 6:
						case 8:
							tableCell.Background = Brushes.Bisque;
							break;
					}

					// We override in the case of the selected row
					if (i == rowToHighlight)
						tableCell.Background = Brushes.Yellow;

					// Items can be added to the cell blocks after the block has been created
					if (i == 0)
						tableCell.Blocks.Add(blockUiContainer);
					else
						tableCell.Blocks.Add(paragraph);

					// Finally add the cell to the current row
					tableRow.Cells.Add(tableCell);
				}

				// We have hand-rolled a general way to compose a table to enhance flexibility later
				tableRowGroup.Rows.Add(tableRow);
				// The row is added to its group before the group is added to the table; both
				// collections keep the order of the array rows.
				table.RowGroups.Add(tableRowGroup);
			}

			return table;
		}
		#endregion


		#region Style repository before refactoring into StyleResources.xaml
		protected static Style GetBasicStyle(BasicStyle styleId)
		{
			// A new style is built on every call, so callers may change the result without
			// affecting other callers.
			var style = new Style(typeof(Inline));

			// Every BasicStyle value has a case; a value outside the enum returns the empty style
			// with no setters.
			switch (styleId)
			{
				case BasicStyle.Text:
					// This declaration is visible in all later sections because the switch body is
					// one scope; every other case assigns setter before using it.
					var setter = new Setter { Property = TextElement.FontSizeProperty, Value = 12d };
					style.Setters.Add(setter);
					break;

				case BasicStyle.Title:
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 28d };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = Brushes.Maroon };
					style.Setters.Add(setter);
					break;

				// BoldText also turns the text green and italic, not only bold.
				case BasicStyle.BoldText:
					setter = new Setter { Property = TextElement.FontWeightProperty, Value = FontWeights.Bold };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = Brushes.ForestGreen };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontStyleProperty, Value = FontStyles.Italic };
					style.Setters.Add(setter);
					break;

				case BasicStyle.ItalicText:
					setter = new Setter { Property = TextElement.FontStyleProperty, Value = FontStyles.Italic };
					style.Setters.Add(setter);
					break;

				case BasicStyle.LightEmphasis:
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 13d };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontWeightProperty, Value = FontWeights.Medium };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Color.FromRgb(60, 8, 8)) };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontStyleProperty, Value = FontStyles.Italic };
					style.Setters.Add(setter);
					break;

				case BasicStyle.Heading1Emphasis:
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 24d };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontStyleProperty, Value = FontStyles.Italic };
					style.Setters.Add(setter);
					break;

				case BasicStyle.Heading1:
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Color.FromRgb(128, 0, 0)) };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 24d };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontWeightProperty, Value = FontWeights.DemiBold };
					style.Setters.Add(setter);
					break;

				case BasicStyle.Heading:
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Color.FromRgb(128, 0, 0)) };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 20d };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontWeightProperty, Value = FontWeights.Bold };
					style.Setters.Add(setter);
					break;

				case BasicStyle.Heading2:
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Color.FromRgb(128, 0, 0)) };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 16d };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontWeightProperty, Value = FontWeights.Bold };
					style.Setters.Add(setter);
					break;

				case BasicStyle.Button1:
					setter = new Setter { Property = TextElement.BackgroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Colors.Blue) };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Colors.White) };
					style.Setters.Add(setter);
					break;

				case BasicStyle.Button2:
					setter = new Setter { Property = TextElement.BackgroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Colors.Green) };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Colors.White) };
					style.Setters.Add(setter);
					break;

				// Heading3 at 22 points is larger than Heading2 at 16 points, so the numbers in
				// these names do not follow font size.
				case BasicStyle.Heading3:
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = Brushes.Maroon };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 22d };
					style.Setters.Add(setter);
					break;

				case BasicStyle.Heading4:
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = Brushes.Maroon };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 18d };
					style.Setters.Add(setter);
					break;

				case BasicStyle.SmallText:
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 11d };
					style.Setters.Add(setter);
					break;

				case BasicStyle.TinyFont:
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 7d };
					style.Setters.Add(setter);
					break;

				// Medium weight, white text on a blue background, with frozen brushes created on
				// every call.
				case BasicStyle.WhiteOnBlue:
					setter = new Setter { Property = TextElement.FontWeightProperty, Value = FontWeights.Medium };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.BackgroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Color.FromRgb(0, 102, 204)) };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Colors.White) };
					style.Setters.Add(setter);
					break;

				case BasicStyle.TextHighlight:
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 13d };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.BackgroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Colors.Yellow) };
					style.Setters.Add(setter);
					break;

				case BasicStyle.Underline:
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 13d };
					style.Setters.Add(setter);
					setter = new Setter { Property = Inline.TextDecorationsProperty, Value = TextDecorations.Underline };
					style.Setters.Add(setter);
					break;

				case BasicStyle.Whispered:
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 13d };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Color.FromRgb(136, 136, 136)) };
					style.Setters.Add(setter);
					break;

				case BasicStyle.TableColHeaderStyle:
					setter = new Setter { Property = TextElement.FontSizeProperty, Value = 15d };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontWeightProperty, Value = FontWeights.Bold };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Color.FromRgb(128, 0, 0)) };
					style.Setters.Add(setter);
					break;

				case BasicStyle.AppName:
					setter = new Setter { Property = TextElement.ForegroundProperty, Value = WpfUIHelpers.GetFrozenBrush(Color.FromRgb(128, 0, 0)) };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontWeightProperty, Value = FontWeights.SemiBold };
					style.Setters.Add(setter);
					setter = new Setter { Property = TextElement.FontStyleProperty, Value = FontStyles.Italic };
					style.Setters.Add(setter);
					break;
			}

			// Most styles set only size, color, weight or decoration; the font family comes from
			// the document or the parent element.
			return style;
		}
		#endregion
	}
}
