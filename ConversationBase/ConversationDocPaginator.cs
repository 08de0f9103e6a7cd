/*
 * Wraps a FlowDocument's own paginator so that each printed page gets margins, optional drawn
 * header and footer bands, and a repeated table header row. The constructor copies the document
 * unless told not to, and lays it out in the content area that PrintJobDefinition derives. GetPage
 * takes each content page from the inner paginator and moves it to the content origin. It then
 * adds the header and footer, and when a table runs on from the last page, it moves that table's
 * saved row to the top. Because currentHeader carries state between calls, repeated headers come
 * out right only when pages are requested in order.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace ConversationBase
{
  public class ConversationDocPaginator : DocumentPaginator
  {
    #region Inner Classes

    public delegate void DrawHeaderFooter(DrawingContext context, Rect bounds, int pageNumber);

    /// <summary>
    /// Holds the page geometry and the header and footer callbacks, all in WPF device-independent
    /// units; the internal properties turn these into the content area and the header and footer
    /// bands.
    /// </summary>
    public class PrintJobDefinition
    {
      private Size _PageSize = new Size(816, 1056);

      private Thickness _Margins = new Thickness(96);

      private bool _RepeatTableHeaders = true;

      public bool UseOriginalFlowDocument { get; set; } // use original FlowDocument rather than the clone

      public Size PageSize
      {
        get { return _PageSize; }
        set { _PageSize = value; }
      }

      public Thickness Margins
      {
        get { return _Margins; }
        set { _Margins = value; }
      }

      public double HeaderHeight { get; set; }

      public double FooterHeight { get; set; }

      public bool RepeatTableHeaders
      {
        get { return _RepeatTableHeaders; }
        set { _RepeatTableHeaders = value; }
      }

      public DrawHeaderFooter Header;

      public DrawHeaderFooter Footer;

      // calculated

      internal Size ContentSize
      {
        // The content area is the page less the side margins across, and less the top and bottom
        // margins plus the header and footer heights down: defaults with a 20-unit header and a
        // 20-unit footer give 816−192 = 624 by 1056−192−40 = 824.
        get { return PageSize.Subtract(new Size(Margins.Left + Margins.Right, Margins.Top + Margins.Bottom + HeaderHeight + FooterHeight)); }
      }

      internal Point ContentOrigin
      {
        get { return new Point(Margins.Left, Margins.Top + HeaderRect.Height); }
      }

      internal Rect HeaderRect
      {
        get { return new Rect(Margins.Left, Margins.Top, ContentSize.Width, HeaderHeight); }
      }

      internal Rect FooterRect
      {
        // The footer sits directly under the content, so in that example it runs from 96+20+824 =
        // 940 to 960, which is where the bottom margin begins.
        get { return new Rect(Margins.Left, ContentOrigin.Y + ContentSize.Height, ContentSize.Width, FooterHeight); }
      }

      /// <summary>
      /// Subtracts each dimension separately; a negative result makes the Size constructor throw,
      /// because a Size can't have a negative width or height.
      /// </summary>
      public static Size Subtract(Size s1, Size s2)
      {
        return new Size(s1.Width - s2.Width, s1.Height - s2.Height);
      }
    }

    #endregion

    #region Private data

    private readonly DocumentPaginator _paginator;

    private readonly PrintJobDefinition _definition;

    /// <summary>
    /// The first-row visual of the table that ended the last page produced, or null when that page
    /// did not end in a table.
    /// </summary>
    private ContainerVisual currentHeader;

    #endregion

    #region Constructor

    public ConversationDocPaginator(FlowDocument document, PrintJobDefinition def)
    {
      // Saving the document to XAML and parsing it back gives a separate copy, so the size, column
      // and padding changes below leave the caller's document alone.
      FlowDocument clone = def.UseOriginalFlowDocument
        ? document
        : XamlReader.Parse(XamlWriter.Save(document)) as FlowDocument;

      _paginator = ((IDocumentPaginatorSource) clone).DocumentPaginator;
      _definition = def;

      // The inner paginator lays out only the content area; the margins, header and footer are
      // placed around it in GetPage.
      _paginator.PageSize = def.ContentSize;

      // An unbounded column width keeps the text in a single full-width column, and zero padding
      // stops the margins from being applied twice.
      clone.ColumnWidth = double.MaxValue;
      clone.PageWidth = _definition.ContentSize.Width;
      clone.PageHeight = _definition.ContentSize.Height;
      clone.PagePadding = new Thickness(0);
    }

    #endregion

    public override DocumentPage GetPage(int pageNumber)
    {
      Visual content = _paginator.GetPage(pageNumber).Visual;
      ContainerVisual page = new ContainerVisual();

      ContainerVisual contentContainer = new ContainerVisual
      {
        Transform = new TranslateTransform(_definition.ContentOrigin.X, _definition.ContentOrigin.Y),
      };
      ContainerVisual wrapper = contentContainer;
      wrapper.Children.Add(content);
      page.Children.Add(wrapper);

      if (_definition.Header != null)
      {
        page.Children.Add(CreateHeaderFooterVisual(_definition.Header, _definition.HeaderRect, pageNumber));
      }

      if (_definition.Footer != null)
      {
        page.Children.Add(CreateHeaderFooterVisual(_definition.Footer, _definition.FooterRect, pageNumber));
      }

      if (_definition.RepeatTableHeaders)
      {
        ContainerVisual prevPageTable, table, rowHeader;

        if (PageStartsWithTable(content, out prevPageTable))
        {
          if (currentHeader != null)
          {
            Rect bounds = VisualTreeHelper.GetDescendantBounds(currentHeader);
            VisualTreeHelper.GetOffset(currentHeader);

            // Subtracting bounds.Top lines the row's drawn top up with the content origin,
            // whatever its offset was inside its old table.
            ContainerVisual headerContainer = new ContainerVisual
            {
              Transform = new TranslateTransform(_definition.ContentOrigin.X, _definition.ContentOrigin.Y - bounds.Top),
            };

            // The content is squeezed vertically rather than reflowed: with a content height of
            // 824 and a 30-unit row, factor is 794/824 ≈ 0.964 and the content moves down by 30.
            double factor = (_definition.ContentSize.Height - bounds.Height) / _definition.ContentSize.Height;
            TransformGroup transformGroup = new TransformGroup();
            transformGroup.Children.Add(new ScaleTransform(1, factor));
            transformGroup.Children.Add(new TranslateTransform(_definition.ContentOrigin.X,
              _definition.ContentOrigin.Y + bounds.Height));
            contentContainer.Transform = transformGroup;

            // A visual can have only one parent, so the row is taken out of its previous table
            // before it is added here.
            ContainerVisual parent = VisualTreeHelper.GetParent(currentHeader) as ContainerVisual;
            if (parent != null)
            {
              parent.Children.Remove(currentHeader);
            }

            headerContainer.Children.Add(currentHeader);
            page.Children.Add(headerContainer);
          }
        }

        // When this page ends in the same table that it began with, the saved row is kept, because
        // child 0 of that table here is a continuation row and not the header.
        if (PageEndsWithTable(content, out table, out rowHeader))
        {
          if (table != prevPageTable)
          {
            currentHeader = rowHeader;
          }
        }
        else
        {
          // A page that does not end in a table clears the saved row, so the next page gets no
          // repeated header.
          currentHeader = null;
        }
      }
      return new DocumentPage(page, _definition.PageSize, new Rect(new Point(), _definition.PageSize),
        new Rect(_definition.ContentOrigin, _definition.ContentSize));
    }

    #region Implementation

    private static Visual CreateHeaderFooterVisual(DrawHeaderFooter draw, Rect bounds, int pageNumber)
    {
      DrawingVisual visual = new DrawingVisual();
      using (DrawingContext acrtx = visual.RenderOpen())
      {
        draw(acrtx, bounds, pageNumber);
      }

      return visual;
    }

    /// <summary>
    /// Looks for a RowVisual by its type name; the row's parent is taken as the table and that
    /// table's first child as the header row.
    /// </summary>
    private static bool PageEndsWithTable(DependencyObject element, out ContainerVisual tableVisual, out ContainerVisual headerVisual)
    {
      tableVisual = null;
      headerVisual = null;

      if (element.GetType().Name == "RowVisual")
      {
        tableVisual = (ContainerVisual) VisualTreeHelper.GetParent(element);
        headerVisual = (ContainerVisual) VisualTreeHelper.GetChild(tableVisual, 0);
        return true;
      }

      int childrenCount = VisualTreeHelper.GetChildrenCount(element);

      // Only a plain ContainerVisual has all of its children searched, from last to first; any
      // other visual, including a subclass, follows only its last child.
      if (element.GetType() == typeof(ContainerVisual))
      {
        for (int i = childrenCount - 1; i >= 0; i--)
        {
          if (PageEndsWithTable(VisualTreeHelper.GetChild(element, i), out tableVisual, out headerVisual))
          {
            return true;
          }
        }
      }
      else
      {
        if ((childrenCount > 0) &&
            PageEndsWithTable(VisualTreeHelper.GetChild(element, childrenCount - 1), out tableVisual, out headerVisual))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Follows only the first child at each level, so it succeeds only when a RowVisual lies on
    /// that leftmost path.
    /// </summary>
    private static bool PageStartsWithTable(DependencyObject element, out ContainerVisual tableVisual)
    {
      tableVisual = null;

      if (element.GetType().Name == "RowVisual")
      {
        tableVisual = (ContainerVisual) VisualTreeHelper.GetParent(element);
        return true;
      }

      if (VisualTreeHelper.GetChildrenCount(element) > 0 && PageStartsWithTable(VisualTreeHelper.GetChild(element, 0), out tableVisual))
      {
        return true;
      }

      return false;
    }

    public override bool IsPageCountValid => _paginator.IsPageCountValid;

    public override int PageCount => _paginator.PageCount;

    /// <summary>
    /// This is the inner paginator's size, which is the content area, not the full page size that
    /// GetPage reports.
    /// </summary>
    public override Size PageSize
    {
      get { return _paginator.PageSize; }
      set { _paginator.PageSize = value; }
    }

    public override IDocumentPaginatorSource Source => _paginator.Source;

    #endregion
  }
}
