/*
 * Holds a text section's paragraphs as TextData with a replaceable list.
 */
using System.Collections.Generic;

namespace IxriRel
{
    public class TextSection : TextData
    {
        public List<TextParagraph> Paragraphs { get; set; }
    }
}
