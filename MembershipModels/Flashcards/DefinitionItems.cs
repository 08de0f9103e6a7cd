/*
 * Holds a list of DefinitionItem entries, each a word with its example, definition, translation
 * and selection flags, and collects their examples in order.
 */
using System.Collections.Generic;

namespace MembershipModels.Flashcards
{
  public class DefinitionItems
  {
    public DefinitionItems()
    {
      this.Items = new List<DefinitionItem>();
    }

    public List<DefinitionItem> Items { get; set; }

    /// <summary>
    /// One entry per item in list order, including null or empty examples, so the result lines up
    /// with Items by index.
    /// </summary>
    public List<string> GetExamples()
    {
      var examples = new List<string>();
      foreach (DefinitionItem definitionItem in this.Items)
      {
        examples.Add(definitionItem.Example);
      }

      return examples;
    }
  }

  public class DefinitionItem
  {
    /// <summary>
    /// Only Word and Example are set; Definition and ExampleTranslation start null and the flags
    /// start false.
    /// </summary>
    public DefinitionItem(string word, string example)
    {
      this.Word = word;
      this.Example = example;
    }

    public string Word { get; set; }
    public string Definition { get; set; }
    public string Example { get; set; }
    public string ExampleTranslation { get; set; }
    public bool IsSelected { get; set; }
    public bool IsExcluded { get; set; }
    public bool IsFromPhraseDeck { get; set; }
  }
}
