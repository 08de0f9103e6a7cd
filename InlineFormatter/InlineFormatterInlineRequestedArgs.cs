/*
 * Carries one formatting request to CustomInlineRequested subscribers, who either supply a
 * replacement inline or set the defer flag to keep the built-in default.
 */
using System;
using System.Windows.Documents;

namespace InlineFormatter
{
    public class InlineFormatterInlineRequestedArgs : EventArgs
    {
        public SimpleInlineFormatter.InlineFormatType InlineType { get; set; }
        public string Text { get; set; }
        public bool RequesterDefersToSource { get; set; }
        public Run SuppliedInline { get; set; }
        public double FontSize { get; set; }
    }
}
