/*
 * Adds a settable Text string to the TextData base type.
 */
namespace IxriRel
{
 public class WordFormSpan : TextData
 {
  public string Text { get; set; }
 }
}
