/*
 * Tests a lexical text format: a bracketed header, speaker paragraphs with square-bracket
 * translations, brace codes for grammar and metadata, and a [z] body end. LexicalTextFileReader
 * parses a file or a string into a header, sections, paragraphs and numbered word forms, and
 * reports problems to a validator. LexicalTextFileEditor changes spans, the header and paragraphs,
 * then writes the text back. Other tests cover TextParserHelpers word and offset parsing, Grammar
 * code round trips and descriptions, the NonStandardUsage store, dictionary search options and
 * verb helpers. Sample files are written in code page 1252 into a TempFolder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ConversationBase;
using IxriRel;
using IxtaTo;
using TorviTix;
using Xunit;

namespace PrepMembershipSetup.Tests
{
  public class LexicalTextTests
  {
    /// <summary>
    /// [c] gives the conversation id, [i] the Spanish and English titles split by ~, [A] and [B]
    /// the speaker names, and [e] ends the header.
    /// </summary>
    private const string Header = "[c Conv7][i La casa~The house][A Ana][B Beto][e]";
    /// <summary>
    /// Word forms are numbered from 0 across paragraphs: la 0, casa 1, es 2, grande 3, Tienes 4, 3
    /// 5, perros 6, then sí 7, lo 8 and hablado 9, ten in all; [2:is big] is a translation covering
    /// the two words starting at "es".
    /// </summary>
    private const string FirstParagraph = "<A>[the]la {N0____()}casa [2:is big]{V00__I(ser)}es grande. ¿(b)Tienes 3 perros?";
    /// <summary>
    /// {PD1} and {U1} attach to "lo", and {F502} and {GT____(hablar)} attach to "hablado".
    /// </summary>
    private const string SecondParagraph = "<B>[yes]sí, {PD1}{U1}lo {F502}{GT____(hablar)}hablado.";
    private const string Sample = Header + "\r\n" + FirstParagraph + "\r\n" + SecondParagraph + "\r\n[z]\r\n";

    private static string WriteSample(TempFolder folder)
    {
      var file = folder.File("Conv7.txt");
      // Written in code page 1252, the same encoding the tests later use to read copies back.
      File.WriteAllText(file, Sample, Encoding.GetEncoding(1252));
      return file;
    }

    [Fact]
    public void ReaderReadsHeaderParagraphsAndCodes()
    {
      using (var folder = new TempFolder())
      {
        var file = WriteSample(folder);
        var validator = new TestingTextValidator();
        // The Uri constructor reads from disk; other tests pass the text itself to the string
        // constructor.
        var reader = new LexicalTextFileReader(new Uri(file), validator);

        Assert.Empty(validator.ValidationErrors);
        Assert.Equal("Conv7", reader.ConversationId);
        Assert.Equal("La casa", reader.Header.SpanishTitle);
        Assert.Equal("The house", reader.Header.Title);
        // Speakers can be looked up either by key or by zero-based position in the header.
        Assert.Equal("Beto", reader.Header.GetSpeakerName("B"));
        Assert.Equal("Ana", reader.Header.GetSpeakerName(0));
        Assert.Equal(2, reader.Sections[0].Paragraphs.Count);
        Assert.Equal(10, reader.WordCount);
        Assert.Equal("B", reader.Sections[0].Paragraphs[1].SpeakerKey);

        // The reader is indexed by word-form number; a brace code just before a word becomes that
        // word's grammar item.
        Assert.Equal("casa", reader[1].Text);
        Assert.IsType<Noun>(reader[1].GrammarItems.Single());
        Assert.Equal("3", reader[5].Text);
        var verb = (Verb)reader[2].GrammarItems.Single();
        Assert.Equal("ser", verb.Infinitive);
        Assert.Equal(VerbConjugationPattern.Irregular, verb.ConjugationPattern);
        // {U1} gives the non-standard usage id, and {F502} links the index card.
        Assert.Equal("1", reader[8].NonStandardUsageId);
        Assert.True(reader[9].GrammarItems.Single() is Participle);
        Assert.Equal("502", reader[9].IndexCard.Id);
        // The (b) tag sets bold; TextWithPunctuation keeps the ¿, while the tag is dropped.
        Assert.True(reader[4].FontInfo.Bold);
        Assert.Equal("¿Tienes", reader[4].TextWithPunctuation);

        // GetWord returns the translation span that contains the word; [2:is big] covers forms 2
        // and 3, so asking for word 3 gives both.
        var span = reader.GetWord(reader[3]);
        Assert.Equal("es grande", span.Text);
        Assert.Equal(2, span.WordStartingIndex);
        Assert.Equal(3, span.WordEndingIndex);

        // Reload rereads the file, which picks up the changed speaker name.
        File.WriteAllText(file, Sample.Replace("[A Ana]", "[A Anita]"), Encoding.GetEncoding(1252));
        reader.Reload();
        Assert.Equal("Anita", reader.Header.GetSpeakerName("A"));
      }
    }

    [Fact]
    public void ReaderRejectsTextWithoutHeaderOrBodyEnd()
    {
      // Each text lacks a required part: the header, the [z] body end, or the [i] title.
      Assert.Throws<ApplicationException>(() => new LexicalTextFileReader(FirstParagraph + "\r\n[z]", new TextValidator()));
      Assert.Throws<ApplicationException>(() => new LexicalTextFileReader(Header + "\r\n" + FirstParagraph, new TextValidator()));
      Assert.Throws<ApplicationException>(() => new LexicalTextFileReader("[c X][A Ana][e]\r\n<A>hola\r\n[z]", new TextValidator()));
    }

    [Fact]
    public void ParserSplitsWordsAndFindsTheirOffsets()
    {
      // Leading punctuation and formatting tags go to Prefix, trailing punctuation goes to Suffix,
      // and the bare word remains.
      var word = TextParserHelpers.ParseWord("¿(b)Tienes?");
      Assert.Equal("Tienes", word.Word);
      Assert.Equal("?", word.Suffix);
      Assert.Equal("(b)", word.Prefix.LeadingTags);

      var validator = new TestingTextValidator();
      // Four word items result: the translation stays with "la", and the code attaches to
      // "perros".
      var items = TextParserHelpers.ParseParagraph("[the]la casa 3 {N0____()}perros.", validator);
      Assert.Equal(4, items.Count);
      Assert.Equal("[the]", items[0].Translation);
      Assert.Equal("{N0____()}", items[3].MetaData);
      Assert.Empty(validator.ValidationErrors);

      const string line = "<A>[the]la casa tiene 3 perros";
      // Offsets point at each word's first letter, past the speaker tag and the translation, so
      // "la" is at 8. The metadata variant points at the start of a word's leading brackets, so
      // "la" is at 3, where "[the]" begins.
      Assert.Equal(new[] { 8, 11, 16, 22, 24 }, TextParserHelpers.GetWordFormOffsets(line));
      Assert.Equal(new[] { 3, 11, 16, 22, 24 }, TextParserHelpers.GetWordFormWithMetaDataOffsets(line, validator));

      // A stray closing bracket is passed over, and a word not found again stays without an offset.
      Assert.Equal(new[] { 0, 5, 11 }, TextParserHelpers.GetWordFormOffsets("hola amigo.)"));
      // Only the first offset is checked: the word with an apostrophe begins at 0.
      Assert.Equal(0, TextParserHelpers.GetWordFormOffsets("l'agua es")[0]);
      // Unbalanced formatting does not reach the next call.
      TextParserHelpers.ParseFormatting("((i)");
      Assert.Equal(new[] { "b" }, TextParserHelpers.ParseFormatting("(b)"));
    }

    [Fact]
    public void GrammarCodesParseAndWriteBack()
    {
      // Each code must be written back exactly as parsed, covering verb, noun, pronoun and
      // participle codes.
      foreach (var code in new[] { "{V23R_I(ir)}", "{N0____()}", "{N1____(mano)}", "{PI2}", "{G_I___(ir)}", "{GT____(hablar)}" })
        Assert.Equal(code, Grammar.Parse(code).ToString());

      // {G_I___} is read as an irregular present participle, while {GT____} is a regular
      // participle described as a past participle.
      var participle = (Participle)Grammar.Parse("{G_I___(ir)}");
      Assert.True(participle.IsIrregular);
      Assert.True(participle.IsPresentParticiple);
      Assert.False(((Participle)Grammar.Parse("{GT____(hablar)}")).IsIrregular);

      // Descriptions name the mood, tense and reflexive marker; the double space in the first
      // expected text is part of the format. A noun code has no description.
      Assert.Equal("Verb: Past subjunctive  (ir), reflexive", Grammar.GetDescription(Grammar.Parse("{V23R_I(ir)}")));
      Assert.Equal("Verb: command (ir)", Grammar.GetDescription(Grammar.Parse("{V10__I(ir)}")));
      Assert.Equal("Indirect object, attached to verb", Grammar.GetDescription(Grammar.Parse("{PI2}")));
      Assert.Equal("Direct object", Grammar.GetDescription(Grammar.Parse("{PD1}")));
      Assert.Equal("Past participle", Grammar.GetDescription(Grammar.Parse("{GT____(hablar)}")));
      Assert.Equal(string.Empty, Grammar.GetDescription(Grammar.Parse("{N0____()}")));

      // An unknown type letter or a bad character in a fixed position throws ApplicationException.
      Assert.Throws<ApplicationException>(() => Grammar.Parse("{X0}"));
      Assert.Throws<ApplicationException>(() => Grammar.Parse("{V_0___(ir)}"));
      Assert.Throws<ApplicationException>(() => Grammar.Parse("{V00_X_(ir)}"));
      Assert.Throws<ApplicationException>(() => Grammar.Parse("{GX____(ir)}"));
    }

    [Fact]
    public void StaticChecksAcceptGoodAndRejectBadInput()
    {
      // A speaker key must be an uppercase letter in angle brackets.
      Assert.Equal(string.Empty, TextParserHelpers.ValidateSpeakerKey("<A>"));
      Assert.NotEmpty(TextParserHelpers.ValidateSpeakerKey("<a>"));
      Assert.NotEmpty(TextParserHelpers.ValidateSpeakerKey("[A]"));

      // A raw word may carry punctuation and known formatting tags, but not spaces, %, or an
      // unknown tag such as (x).
      Assert.Equal(string.Empty, TextParserHelpers.ValidateRawWord("¿(b)(i)Tienes?"));
      Assert.NotEmpty(TextParserHelpers.ValidateRawWord("dos palabras"));
      Assert.NotEmpty(TextParserHelpers.ValidateRawWord("casa%"));
      Assert.NotEmpty(TextParserHelpers.ValidateRawWord("(x)casa"));

      // A translation needs text inside the brackets and nothing after the closing bracket; a
      // leading count such as 2: is allowed.
      Assert.Equal(string.Empty, TextParserHelpers.ValidateRawTranslation("[2:to go]"));
      Assert.NotEmpty(TextParserHelpers.ValidateRawTranslation("[]"));
      Assert.NotEmpty(TextParserHelpers.ValidateRawTranslation("[to go]x"));

      // Verb, indirect-object, usage and index-card codes can be combined. Two verbs, a verb with
      // {PD1}, a non-infinitive, or text outside the braces are each rejected.
      Assert.Equal(string.Empty, TextParserHelpers.ValidateRawMetaDataString("{V00__I(ser)}{PI2}{U12}{F502}"));
      Assert.NotEmpty(TextParserHelpers.ValidateRawMetaDataString("{V00__I(ser)}{V00__I(ir)}"));
      Assert.NotEmpty(TextParserHelpers.ValidateRawMetaDataString("{V00__I(ser)}{PD1}"));
      Assert.NotEmpty(TextParserHelpers.ValidateRawMetaDataString("{V00__I(casa)}"));
      Assert.NotEmpty(TextParserHelpers.ValidateRawMetaDataString("x{PI2}"));

      // An infinitive may end in a reflexive -se.
      Assert.True(TextParserHelpers.IsValidInfinitive("hablarse"));
      Assert.False(TextParserHelpers.IsValidInfinitive("hablo"));
    }

    [Fact]
    public void ValidatorsReportBadText()
    {
      // The second paragraph has a triple-comma suffix, and the third has a lowercase speaker key.
      const string bad = Header + "\r\n<A>[the]la casa,,,\r\n<b>hola\r\n[z]";

      // The plain TextValidator does not stop the read: la, casa and hola are still counted.
      Assert.Equal(3, new LexicalTextFileReader(bad, new TextValidator()).WordCount);

      var testing = new TestingTextValidator();
      new LexicalTextFileReader(bad, testing);
      Assert.True(testing.ErrorsLogged);
      // TestingTextValidator keeps each error prefixed with the name of the check that raised it.
      Assert.Contains(testing.ValidationErrors, e => e.StartsWith("RawWord:") && e.Contains("suffix = ,,,"));
      Assert.Contains(testing.ValidationErrors, e => e.StartsWith("SpeakerKey:"));
      // Clear empties the list and resets ErrorsLogged.
      testing.Clear();
      Assert.False(testing.ErrorsLogged);

      using (var folder = new TempFolder())
      {
        // DevelopmentTextValidator writes its errors to OutputFilespec, tagged with TextFilespec.
        var development = new DevelopmentTextValidator { OutputFilespec = folder.File("validation.log"), TextFilespec = "Conv7.txt" };
        new LexicalTextFileReader(bad, development);
        Assert.True(development.ErrorsLogged);
        var log = File.ReadAllText(development.OutputFilespec);
        Assert.Contains("Conv7.txt", log);
        Assert.Contains("suffix = ,,,", log);
        // Clear also deletes the log file.
        development.Clear();
        Assert.False(File.Exists(folder.File("validation.log")));
        // Setting an output path in a folder that does not exist throws.
        Assert.Throws<ApplicationException>(() => development.OutputFilespec = folder.File("missing/validation.log"));
      }
    }

    [Fact]
    public void EditorChangesAndSavesTheText()
    {
      using (var folder = new TempFolder())
      {
        var file = WriteSample(folder);
        var editor = new LexicalTextFileEditor(new LexicalTextFileReader(new Uri(file), new TestingTextValidator()));

        // The translation starting at word 2 now covers three words, es grande Tienes, and the
        // first grammar item on word 1 now covers words 1 and 2.
        editor.ChangeTranslationSpan(2, 3);
        editor.ChangeGrammarSpan(1, 0, 2);
        // A header with a [c] id is accepted; one without it is rejected.
        Assert.True(editor.UpdateHeader("[c Conv7][i La casa~The big house][A Ana][B Beto][e]"));
        Assert.False(editor.UpdateHeader("[i Sin id][A Ana][e]"));
        // Paragraph index 2 is one past the end, so a third paragraph is appended and "amigo"
        // becomes word form 10.
        Assert.True(editor.UpdateParagraph(0, 1, "<B>[yes]sí, señora."));
        Assert.True(editor.UpdateParagraph(0, 2, "<A>adiós, amigo."));
        Assert.Equal("amigo", editor.Reader[10].Text);
        // Word 0 carries no grammar item, so this call throws.
        Assert.Throws<ApplicationException>(() => editor.ChangeGrammarSpan(0, 0, 2));

        var copy = folder.File("copy.txt");
        // WriteToFile writes to another path; the text ends with the new paragraph, then [z], each
        // followed by CRLF.
        editor.WriteToFile(copy);
        Assert.Contains("\r\n<A>adiós, amigo.\r\n[z]\r\n", File.ReadAllText(copy, Encoding.GetEncoding(1252)));

        // Save writes back to the original file, and a fresh reader then sees every change.
        editor.Save();
        var reader = new LexicalTextFileReader(new Uri(file), new TestingTextValidator());
        Assert.Equal("The big house", reader.Header.Title);
        Assert.Equal("es grande Tienes", reader.GetWord(reader[2]).Text);
        Assert.Equal(new[] { 1, 2 }, reader[1].GrammarItems.Single().WordFormIndexes);
        Assert.Equal(3, reader.Sections[0].Paragraphs.Count);
        Assert.Equal("señora", reader[8].Text);
        Assert.Equal(reader.WordCount, editor.WordForms.Count);
      }
    }

    [Fact]
    public void NonStandardUsagesAreKeptInTheirFile()
    {
      using (var folder = new TempFolder())
      {
        var file = folder.File("Conv7.nsu");
        // Opening a missing file creates it.
        var usages = NonStandardUsage.Open(file);
        Assert.True(File.Exists(file));

        // CreateItem builds an item without storing it, and AddItem stores it; Add creates and
        // stores in one step. Adding the same item twice throws.
        var slip = usages.CreateItem("pos", NonStandardUsageType.VerbalSlip);
        slip.StandardText = "pues";
        usages.AddItem(slip);
        var loan = usages.Add("okey", NonStandardUsageType.Loanword);
        Assert.Throws<ApplicationException>(() => usages.AddItem(slip));
        // Ids are handed out in order as strings.
        Assert.Equal("1", slip.Id);
        Assert.Equal("2", loan.Id);
        // Remove marks the item as not persistable and takes it out of lookup.
        usages.Remove("2");
        Assert.False(loan.IsPersistable);
        Assert.Null(usages.GetItem("2"));
        usages.Save();

        var again = NonStandardUsage.Open(file);
        Assert.Equal(1, again.Count);
        Assert.Equal("pues", again.GetItem("1").StandardText);
        Assert.Equal(NonStandardUsageType.VerbalSlip, again[0].UsageType);
        // The next id after reopening is 3, not 2, so a removed id is not reused.
        Assert.Equal("3", again.Add("este", NonStandardUsageType.DiscourseMarker).Id);

        File.WriteAllText(file, "not protobuf");
        // Content that cannot be parsed opens with IsCorrupt set instead of throwing.
        Assert.True(NonStandardUsage.Open(file).IsCorrupt);
      }
    }

    [Fact]
    public void SearchTermsAreShapedByScopeAndSuffix()
    {
      var strict = DictionarySearchHelper.GetSearchOptions("casa", DictionarySearchScope.Strict);
      var normal = DictionarySearchHelper.GetSearchOptions("casa", DictionarySearchScope.Normal);
      var wide = DictionarySearchHelper.GetSearchOptions("casa", DictionarySearchScope.Wide);
      // Wider scopes allow more results: 2, 4 and 10 in total, and 0, 15 and 60 direct finds.
      Assert.Equal(new[] { 2, 4, 10 }, new[] { strict.MaxResultsToReturn, normal.MaxResultsToReturn, wide.MaxResultsToReturn });
      Assert.Equal(new[] { 0, 15, 60 }, new[] { strict.MaxDirectFindResultsToReturn, normal.MaxDirectFindResultsToReturn, wide.MaxDirectFindResultsToReturn });
      Assert.Equal(ConversationLanguage.Spanish, normal.SearchLanguage);
      // A scope value outside the enum throws ArgumentOutOfRangeException.
      Assert.Throws<ArgumentOutOfRangeException>(() => DictionarySearchHelper.GetSearchOptions("casa", (DictionarySearchScope)99));

      // LinguisticSearchOptions applies the same character filter as StringHelpers.
      Assert.Equal(StringHelpers.RemoveIllegalSearchCharacters("¿casa*?"), LinguisticSearchOptions.RemoveIllegalCharacters("¿casa*?"));

      string term;
      // Diminutive endings are reduced to the base word: perritos to perro, and poquito to poco. A
      // word without such a suffix returns false with an empty term.
      Assert.True(LinguisticSearchOptions.EliminateCommonSpanishSuffixFromTerm("perritos", out term));
      Assert.Equal("perro", term);
      Assert.True(LinguisticSearchOptions.EliminateCommonSpanishSuffixFromTerm("poquito", out term));
      Assert.Equal("poco", term);
      Assert.False(LinguisticSearchOptions.EliminateCommonSpanishSuffixFromTerm("sol", out term));
      Assert.Equal(string.Empty, term);
    }

    [Fact]
    public void VerbHelpersNameFormsTensesAndPartsOfSpeech()
    {
      string infinitive;
      // Each helper recognises a conjugated form of its own verb class and returns the infinitive;
      // a noun gives false.
      Assert.True(VerbConjugator.HasCompatibleArEnding("hablaron", out infinitive));
      Assert.Equal("hablar", infinitive);
      Assert.True(VerbConjugator.HasCompatibleErEnding("comería", out infinitive));
      Assert.Equal("comer", infinitive);
      Assert.True(VerbConjugator.HasCompatibleIrEnding("vivimos", out infinitive));
      Assert.Equal("vivir", infinitive);
      Assert.False(VerbConjugator.HasCompatibleIrEnding("casa", out infinitive));

      foreach (VerbTense tense in Enum.GetValues(typeof(VerbTense)))
        Assert.NotEmpty(TenseConjugation.GetTenseNameInEnglish(tense));

      // A Past tense in Suspended mood is named Past Subjunctive.
      var past = new TenseConjugation { Infinitive = "hablar", Tense = VerbTense.Past, Mood = VerbMood.Suspended };
      past.Conjugations.Add(new VerbConjugation(VerbTense.Past, VerbMood.Suspended, VerbPerson.FirstPersonSingular, "hablara"));
      Assert.Equal("Past Subjunctive", past.ToString());
      // With a person list, ToString adds one indented line for each conjugation, pronoun first
      // and then the form.
      Assert.Equal("Past Subjunctive" + Environment.NewLine + "  yo hablara" + Environment.NewLine, past.ToString(VerbConjugation.GetPersons(true)));
      Assert.Equal("Past Progressive", new TenseConjugation { Tense = VerbTense.PastProgressive }.ToString());
      Assert.Equal("Commands", new TenseConjugation { Mood = VerbMood.Imperative }.ToString());
      // GetInflections lists the forms alone.
      Assert.Equal(new[] { "hablara" }, past.GetInflections(VerbConjugation.GetPersons(false)));

      // GetTenseString names the same conjugation as Subjunctive Preterite, and an imperative as
      // Command.
      Assert.Equal("Subjunctive Preterite", VerbConjugation.GetTenseString(past.Conjugations[0]));
      Assert.Equal("Command", VerbConjugation.GetTenseString(new VerbConjugation(VerbTense.Present, VerbMood.Imperative, VerbPerson.SecondPersonSingular, "habla")));
      // The person list has five entries; with true, the fifth is second person plural.
      Assert.Equal(5, VerbConjugation.GetPersons(false).Count);
      Assert.Equal(VerbPerson.SecondPersonPlural, VerbConjugation.GetPersons(true)[4]);

      // Part-of-speech names are matched case-sensitively; abbreviations such as v. map too, and
      // an unknown one gives None.
      Assert.Equal(DictionaryResultType.Noun, DictionaryResult.ConvertToPartOfSpeech("Noun"));
      Assert.Equal(DictionaryResultType.None, DictionaryResult.ConvertToPartOfSpeech("noun"));
      Assert.Equal(DictionaryResultType.Verb, DictionaryResult.ConvertAbbreviationToPartOfSpeech("v."));
      Assert.Equal(DictionaryResultType.None, DictionaryResult.ConvertAbbreviationToPartOfSpeech("x."));
      Assert.Equal("Prp.", DictionaryResult.ConvertPartOfSpeechToAbbreviation(DictionaryResultType.Preposition));
      // A type without its own abbreviation, such as Note, maps to Oth.
      Assert.Equal("Oth.", DictionaryResult.ConvertPartOfSpeechToAbbreviation(DictionaryResultType.Note));
      // A note prints on a new line with only its text; other results print word, abbreviation, =
      // and translation.
      Assert.Equal(Environment.NewLine + "see also", new DictionaryResult("casa", DictionaryResultType.Note, "see also", null, null).ToString());
      Assert.Equal("casa n. = house", new DictionaryResult("casa", DictionaryResultType.Noun, "casa", "n.", "house").ToString());
    }
  }
}
