/*
 * Exercises the general helpers: protobuf storage and Base64 in DataHelpers, byte/string
 * conversion, Spanish-aware string helpers, search-spec building and matching over MetaText, CSV
 * parsing, HelpfulBitArray, SimpleLogFile, path and format helpers, enum display names,
 * FileSaveWrapper and URLHelper. Tests that touch disk work inside a TempFolder that is disposed
 * at the end of its using block. Tests that change static flags such as
 * FileSaveWrapper.UseReadOnlyMode set them back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using ConversationBase;
using InlineFormatter;
using IxriRel;
using Xunit;

namespace PrepMembershipSetup.Tests
{
  public class ConversationBaseTests
  {
    [Fact]
    public void ProtoBufStoreSerializesAndMovesUnreadableFilesAside()
    {
      using (var dir = new TempFolder())
      {
        // A missing file is not an error: ProtoBufOpen returns a default instance whose Name is
        // null.
        Assert.Null(DataHelpers.ProtoBufOpen<StoredItem>(dir.File("missing.dat")).Name);

        // 255, 128 and 0x81 (129) are all at least 128, so each needs a multi-byte protobuf varint
        // and the round trip covers that case.
        var text = DataHelpers.ProtoBufSerialize(new StoredItem { Name = "x", Values = { 255, 128, 0x81 } });
        var back = DataHelpers.ProtoBufDeserialize<StoredItem>(text);
        Assert.Equal(new[] { 255, 128, 0x81 }, back.Values);

        var bad = dir.File("bad.dat");
        // Three 0xFF bytes are not a valid message, so opening them must fail.
        File.WriteAllBytes(bad, new byte[] { 0xFF, 0xFF, 0xFF });
        // On failure the file is moved aside: the original path no longer exists, exactly one
        // .error file is left, and the exception message names it.
        var ex = Assert.Throws<ApplicationException>(() => DataHelpers.ProtoBufOpen<StoredItem>(bad));
        Assert.False(File.Exists(bad));
        Assert.Single(Directory.GetFiles(dir.Path, "*.error"));
        Assert.Contains(".error", ex.Message);

        // Two consecutive calls must give different ids.
        Assert.NotEqual(DataHelpers.GetUniqueId(), DataHelpers.GetUniqueId());
        Assert.Equal("¿Qué?", DataHelpers.Base64Decode(DataHelpers.Base64Encode("¿Qué?")));
        var source = dir.File("a.bin");
        File.WriteAllBytes(source, new byte[] { 0, 1, 2, 250 });
        // Encoding a binary file and decoding it into a second file must reproduce every byte,
        // including 0 and 250.
        DataHelpers.Base64DecodeToFile(DataHelpers.Base64EncodeFile(source), dir.File("b.bin"));
        Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(dir.File("b.bin")));
      }
    }

    [Fact]
    public void Code1252BytesComeBackWhole()
    {
      // Every byte value from 0 to 255 must come back unchanged.
      var all = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
      Assert.Equal(all, all.Bytes2String().String2Bytes());
    }

    [Fact]
    public void SpanishTextHelpers()
    {
      // RemoveAccents strips the tilde from ñ, the accent from ó and the accent from capital Á,
      // and keeps the letters' case.
      Assert.Equal("canon Arbol", StringHelpers.RemoveAccents("cañón Árbol"));
      // The inverted and closing question marks are removed; the remaining é is replaced here so
      // the comparison does not depend on accents.
      Assert.Equal("Que pasa", StringHelpers.RemoveSpanishPunctuation("¿Qué pasa?").Replace("é", "e"));
      Assert.Equal("hola amigo", StringHelpers.RemovePunctuation("¡hola, (amigo)!"));
      // With IgnoreAccents, "nino" matches "niño" at index 3 and "verguenza" matches "vergüenza"
      // at 6; MatchCase makes "Niño" miss the lowercase text.
      Assert.Equal(3, StringHelpers.IndexOf("nino", "el niño", FindOptions.IgnoreAccents));
      Assert.Equal(6, StringHelpers.IndexOf("verguenza", "me da vergüenza", FindOptions.IgnoreAccents));
      Assert.Equal(-1, StringHelpers.IndexOf("Niño", "el niño", FindOptions.MatchCase));
      // MatchWholeWord accepts a phrase bounded by spaces, but rejects "cas" inside "casa" and a
      // lone space.
      Assert.Equal(3, StringHelpers.IndexOf("casa blanca", "la casa blanca", FindOptions.MatchWholeWord));
      Assert.Equal(-1, StringHelpers.IndexOf("cas", "la casa", FindOptions.MatchWholeWord));
      Assert.Equal(-1, StringHelpers.IndexOf(" ", "la casa", FindOptions.MatchWholeWord));
      // InString matches whole words only, so "per" is not found in "perro"; with the last
      // argument true, "arbol" is found in "un árbol" even under ordinal comparison.
      Assert.True(StringHelpers.InString("perro", "el perro come", StringComparison.Ordinal, false));
      Assert.True(StringHelpers.InString("arbol", "un árbol", StringComparison.Ordinal, true));
      Assert.False(StringHelpers.InString("per", "el perro", StringComparison.Ordinal, false));
      // Leading, trailing and tab whitespace add no extra words.
      Assert.Equal(3, StringHelpers.CountWords("  uno dos\ttres "));
      Assert.True(StringHelpers.IsWord(" hola "));
      Assert.False(StringHelpers.IsWord("hola amigo"));
      // The semicolon and the digit are removed, while the wildcards * and ? are kept.
      Assert.Equal("ni*o a?", StringHelpers.RemoveIllegalSearchCharacters("ni*o; a?1"));
      Assert.Equal("\u2018a\u2019 \u201cb\u201d", StringHelpers.ChangeStraightQuotesToCurly("'a' \"b\""));
      // Pieces of length 3 leave a shorter last piece, and recombining gives back the input.
      var parts = StringHelpers.BreakUpString("abcdefgh", 3);
      Assert.Equal(new[] { "abc", "def", "gh" }, parts);
      Assert.Equal("abcdefgh", StringHelpers.RecombineString(parts));
    }

    [Fact]
    public void SearchFindsMatchesWithTheirWordPositions()
    {
      // Repeated wildcards collapse to one, and the trailing semicolon is dropped.
      Assert.Equal("ca*a", SearchStringFormatter.CoerceSearchString("ca**a;"));
      // The comma separates two terms, and ? matches one character, so "ca?a" finds "casa".
      var regex = SearchStringFormatter.ConvertToRegexSearchSpec("ca?a, perro");
      var text = new MetaText("la casa y el perro", false);
      var matches = TextSearcher.FindMatches(regex, text);
      Assert.Equal(2, matches.Count);
      Assert.Equal("casa", text.GetTextMatch(matches[0]));
      // WordFormIndex counts words from zero: in "la casa y el perro", "casa" is 1 and "perro" is
      // 4.
      Assert.Equal(1, matches[0].WordFormIndex);
      Assert.Equal(4, matches[1].WordFormIndex);

      // A one-word text has no word boundary on either side of its only word.
      var oneWord = new MetaText("hola", false);
      Assert.Equal(1, oneWord.WordCount);
      Assert.Single(TextSearcher.FindMatches(SearchStringFormatter.ConvertToRegexSearchSpec("hola"), oneWord));
    }

    [Fact]
    public void CsvParserReadsQuotedFieldsAndRows()
    {
      // Fields are trimmed of spaces, and quoted fields may hold commas and line breaks. A doubled
      // quote inside quotes becomes one quote. CRLF ends the first row.
      var rows = CsvParser.Parse("a, b ,\"c, d\"\r\n\"line\nbreak\",\"say \"\"hi\"\"\",3");
      Assert.Equal(2, rows.Count);
      Assert.Equal(new[] { "a", "b", "c, d" }, rows[0]);
      Assert.Equal(new[] { "line\nbreak", "say \"hi\"", "3" }, rows[1]);
    }

    [Fact]
    public void HelpfulBitArrayCountsAndRoundTrips()
    {
      // A new array of 10 is all false, so EarliestFalse is 0 and LastTrue is -1.
      var bits = new HelpfulBitArray(10);
      Assert.Equal(0, bits.EarliestFalse);
      Assert.Equal(-1, bits.LastTrue);
      bits[0] = true; bits[1] = true; bits[8] = true;
      // Three of ten bits set gives 30; the first unset index is 2 and the highest set index is 8.
      Assert.Equal(30, bits.PercentTrue);
      Assert.Equal(2, bits.EarliestFalse);
      Assert.Equal(8, bits.LastTrue);
      // The round trip must keep Count as well as the values, including the false bit 9 at the
      // end.
      var back = DataHelpers.ProtoBufDeserialize<HelpfulBitArray>(DataHelpers.ProtoBufSerialize(bits));
      Assert.Equal(10, back.Count);
      Assert.True(back[8]);
      Assert.False(back[9]);
    }

    [Fact]
    public void SimpleLogFileWritesAndReadsBack()
    {
      using (var dir = new TempFolder())
      {
        var log = new SimpleLogFile(dir.File("log.txt"));
        // The one-argument form stores a plain line; the two-argument form stores a key and a
        // value.
        log.AddLine("plain line");
        log.AddLine("key", "valor");
        Assert.True(log.WriteFile());

        var read = new SimpleLogFile(dir.File("log.txt"));
        Assert.True(read.ReadFile());
        // A key lookup returns the value; "plain" finds the plain line by its first word and
        // returns the whole line.
        Assert.True(read.LogItemExists("key", out var value));
        Assert.Equal("valor", value);
        Assert.True(read.LogItemExists("plain", out value));
        Assert.Equal("plain line", value);
        Assert.False(read.LogItemExists("nada", out value));
        // A second ReadFile on the same instance returns false.
        Assert.False(read.ReadFile());
      }
    }

    [Fact]
    public void PathFormatAndDisplayNameHelpers()
    {
      using (var dir = new TempFolder())
      {
        // Every file type must have an extension that begins with a dot.
        foreach (ConversationFileType type in Enum.GetValues(typeof(ConversationFileType)))
          Assert.StartsWith(".", PathHelpers.GetFileExtension(type));
        Assert.Equal("IndexCards.fich", PathHelpers.GetCanonicalFilename(ConversationFileType.IndexCardsFile));
        // Types without a fixed file name give an empty string.
        Assert.Equal(string.Empty, PathHelpers.GetCanonicalFilename(ConversationFileType.TextFile));

        // With the last argument true, the file is created as well as named.
        var created = PathHelpers.GetFilePath(ConversationFileType.TextFile, "talk", dir.Path, true);
        Assert.Equal(dir.File("talk.txt"), created);
        Assert.True(File.Exists(created));
        // The sound-index path is built from an existing file's path by swapping the extension.
        Assert.Equal(dir.File("talk.sidx"), PathHelpers.GetFilePath(ConversationFileType.SoundIndexFile, created, false));

        File.SetAttributes(created, FileAttributes.ReadOnly);
        Assert.True(created.IsFileReadOnly());
        Assert.True(created.SetFileWritable());
        Assert.False(created.IsFileReadOnly());
        // DeleteFile reports success, and the file is gone afterwards.
        Assert.True(PathHelpers.DeleteFile(created, out var message));
        Assert.False(File.Exists(created));
        // The slash and the NUL character are removed from the name.
        Assert.Equal("ab.txt", PathHelpers.RemoveIllegalCharactersFromFileName("a/b\0.txt"));
      }

      // The result starts with a dot, followed by zero-padded year, month, day, hour, minute and
      // second and three-digit milliseconds, joined by hyphens.
      Assert.Equal(".2024-03-05-07-08-09-010", FormatHelpers.GetSortableTimeString(new DateTime(2024, 3, 5, 7, 8, 9, 10)));
      // 3665 seconds is shown as 61 minutes 5 seconds: minutes are not carried over into hours.
      Assert.Equal("61:05", FormatHelpers.FormatAudioPosition(TimeSpan.FromSeconds(3665)));
      // The fine format adds milliseconds, so 1250 ms gives 00:01.250.
      Assert.Equal("00:01.250", FormatHelpers.FormatAudioPositionFine(TimeSpan.FromMilliseconds(1250)));
      // A formatted settings string must give back its key and its value.
      var setting = FormatHelpers.FormatSettingsString("size", "12");
      Assert.Equal("size", FormatHelpers.ReadSettingsStringKey(setting));
      Assert.Equal("12", FormatHelpers.ReadSettingsStringValue(setting));

      // Display names can differ from the member identifiers, as Preterite shown as Past and
      // Reflexive as Reflexive pronoun.
      Assert.Equal("Past", EnumTypeConverter.GetDisplayName<VerbTense>(VerbTense.Preterite));
      Assert.Equal("Command", new EnumTypeConverter(typeof(VerbMood)).ConvertToString(VerbMood.Imperative));
      Assert.Equal("Reflexive pronoun", EnumTypeConverter.GetDisplayName<PronounType>(PronounType.Reflexive));
      // A flags combination has no field of its own.
      Assert.Equal("ReadOnly, Hidden", new EnumTypeConverter(typeof(FileAttributes)).ConvertToString(FileAttributes.ReadOnly | FileAttributes.Hidden));
      // GetDisplayName gives the same comma-separated text for a flags combination as the
      // converter does.
      Assert.Equal("ReadOnly, Hidden", EnumTypeConverter.GetDisplayName<FileAttributes>(FileAttributes.ReadOnly | FileAttributes.Hidden));
    }

    /// <summary>
    /// Counts the missing and not-editable callbacks so tests can see which one FileSaveWrapper
    /// raised; the other overrides do nothing.
    /// </summary>
    private class RecordingHandler : BaseSourceFileHandler
    {
      public int NotEditable, Missing;
      public override void HandleFileMissing() { Missing++; }
      public override void HandleFileNotEditable() { NotEditable++; }
      public override void HandleDoneUsing() { }
      public override bool IsFileCheckedOut { get; set; }
      public override bool FileSavedDuringSession { get; set; }
      public override void Checkout() { }
      public override void Checkin() { }
      public override void AbandonChanges() { }
    }

    [Fact]
    public void FileSaveWrapperSavesOnlyWritableFiles()
    {
      using (var dir = new TempFolder())
      {
        var file = dir.File("data.txt");
        File.WriteAllText(file, "x");
        int saves = 0;
        var handler = new RecordingHandler();
        // The delegate counts real saves, so a save that is refused leaves the count unchanged.
        var wrapper = new FileSaveWrapper(() => saves++, FileSaveWrapper.FileCheckMode.CheckWhenAsked, file, handler);
        wrapper.Save();
        // A writable file is saved, and the handler is told a save happened during the session.
        Assert.Equal(1, saves);
        Assert.True(handler.FileSavedDuringSession);

        // Once the file is read-only, Save skips the delegate and reports the file as not
        // editable.
        File.SetAttributes(file, FileAttributes.ReadOnly);
        wrapper.Save();
        Assert.Equal(1, saves);
        Assert.Equal(1, handler.NotEditable);

        // A wrapper on a file that does not exist reports it as missing.
        var missing = new FileSaveWrapper(() => saves++, FileSaveWrapper.FileCheckMode.CheckOnce, dir.File("none.txt"), handler);
        missing.Save();
        Assert.Equal(1, handler.Missing);
        // Restored, but read-only.
        File.WriteAllText(dir.File("none.txt"), "y");
        // The second Save reports the now-present file as not editable through the same handler,
        // raising its count to 2.
        File.SetAttributes(dir.File("none.txt"), FileAttributes.ReadOnly);
        missing.Save();
        Assert.Equal(2, handler.NotEditable);

        // UseReadOnlyMode is static, so it is reset in finally; while it is on, even a writable
        // file is not saved and the wrapper reports IsReadOnly.
        FileSaveWrapper.UseReadOnlyMode = true;
        try
        {
          File.SetAttributes(file, FileAttributes.Normal);
          wrapper.Save();
          Assert.Equal(1, saves);
          Assert.True(wrapper.IsReadOnly);
        }
        finally
        {
          FileSaveWrapper.UseReadOnlyMode = false;
        }
      }
    }

    [Fact]
    public void UrlHelperKeepsAndBuildsAddresses()
    {
      // Translators are stored by key, and an unknown key gives null.
      var urls = new URLHelper { BaseAddressForExternalLocations = "http://host.example/base/" };
      urls["a"] = new URLTranslator("a", "http://one.example/");
      Assert.Equal("http://one.example/", urls["a"].ToString());
      Assert.Null(urls["b"]);
      // Replacing an existing entry with an internal translator throws ArgumentException.
      Assert.Throws<ArgumentException>(() => urls["a"] = new URLTranslator("a", "x") { IsInternal = true });
      // A relative page name is appended to BaseAddressForExternalLocations.
      Assert.Equal("http://host.example/base/page.html", urls.GetWebURL("page.html").URL);
    }
  }
}
