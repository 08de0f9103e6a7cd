/*
 * Builds model objects in memory or in a temporary folder, saves and reopens them, and checks the
 * values derived from them. The cases cover the transport ids of mergeable items, immersion
 * projects with their blocks, pauses and enjoyment ratings, definition ids, flashcard import
 * packages and decks, the dialog exchanges with their user results, Apolinar custom data and
 * history, and member and account data. Mergeable types are checked by serializing one copy to
 * base64 and merging it into another, which is how a cloud copy reaches a local one. Every test
 * stands alone and shares no state; the temporary folders are removed as each using block ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrivaTro;
using ConversationBase;
using MembershipModels;
using MembershipModels.CreativeJournal;
using MembershipModels.Flashcards;
using MembershipModels.LorreZo;
using MembershipModels.Membership;
using MembershipModels.Mergeables;
using MembershipModels.Pares;
using TorviTix;
using Xunit;

namespace PrepMembershipSetup.Tests
{
  public class MembershipModelsTests
  {
    /// <summary>
    /// Builds a block entry of the given length from a start time; the false passed to GetDateRange
    /// leaves the range as built there.
    /// </summary>
    private static BlockEntry Entry(DateTime start, int minutes, ImmersionActivity activity, double rating = 0)
    {
      return new BlockEntry { DateRange = EntryDateRange.GetDateRange(start, minutes, false), Activity = activity, EnjoymentRating = rating };
    }

    [Fact]
    public void StorageIdRoundTrips()
    {
      var time = new DateTime(2026, 3, 4, 5, 6, 7);
      // The storage id joins user id, name, version number, a resource code and the transport time
      // with '*': for the values below it gives "…*Custom*10002*10*260304050607".
      var package = new TransportPackage(TransportPackage.WebServicePurpose.PutObject, TransportPackage.MergeableResource.ApolinarCustomData, time)
      { UserId = "ana", Name = "Custom", VersionNumber = 10002 };
      // Transport time is the date as two-digit year, month, day, hour, minute and second:
      // 2026-03-04 05:06:07 gives 260304050607.
      Assert.Equal("260304050607", TransportPackage.GetTransportTime(time));
      var id = package.GetStorageId();
      Assert.Equal("ana*Custom*10002*10*260304050607", id);

      var back = TransportPackage.DeserializeId(id);
      Assert.Equal("ana", back.UserId);
      Assert.Equal("Custom", back.Name);
      Assert.Equal(10002, back.VersionNumber);
      Assert.Equal(TransportPackage.MergeableResource.ApolinarCustomData, back.ResourceType);
      Assert.Equal(time, TransportPackage.GetDateTimeFromTransportTime(back.Time));
      // An id with too few '*' fields deserializes to null.
      Assert.Null(TransportPackage.DeserializeId("too*few"));
    }

    [Fact]
    public void ImmersionProjectMergesFromCloudCopies()
    {
      using (var dir = new TempFolder())
      {
        var start = new DateTime(2026, 1, 5, 9, 0, 0);
        var cloud = new ImmersionProject("member") { BlockSize = 2, PlannerData = "{plan}" };
        var shared = Entry(start, 30, ImmersionActivity.Audio);
        cloud.AddBlockEntry(shared);
        cloud.AddBlockEntry(Entry(start.AddDays(1), 45, ImmersionActivity.Apolinar));
        cloud.AddResource(new ImmersionResource { Id = "r1", Name = "Film", ResourceType = ImmersionResourceType.Video });
        cloud.Save(dir.File("cloud.ip"));
        // The cloud copy reaches the merge as the base64 text of its saved file, as a downloaded
        // copy would.
        var serialized = DataHelpers.Base64EncodeFile(dir.File("cloud.ip"));

        // Opening a file that does not exist creates it, and the new project starts at version
        // 10000.
        var local = (ImmersionProject)new ImmersionProject().MergeableItemFileDeserializer(dir.File("local.ip"));
        Assert.Equal(10000, local.VersionNumber);
        Assert.True(File.Exists(dir.File("local.ip")));
        local.AddBlockEntry(shared);
        local.BlockSize = 3;

        var fromCloud = local.MergeableItemDeserializer(serialized);
        // The local copy has the shared entry and a block size of 3; merging keeps two distinct
        // entries, takes the cloud resource and planner data, and reports the block size
        // difference.
        local.Merge(fromCloud, out var message);
        Assert.Equal(2, local.Entries.Count);
        Assert.Single(local.Resources);
        Assert.Equal("{plan}", local.PlannerData);
        Assert.Contains("Block Size", message);
        Assert.Contains("changes have been made", message);
        // Text that is not base64 deserializes to null.
        Assert.Null(local.MergeableItemDeserializer("not base64"));
        // The earlier copy never replaces newer planner data.
        local.PlannerData = "{newer plan}";
        local.Merge(local.MergeableItemDeserializer(serialized), out message);
        Assert.Equal("{newer plan}", local.PlannerData);

        // An unreadable local file (moved aside as it is read) gives null.
        foreach (var open in new Func<string, IMergeableItem>[] { new ImmersionProject().MergeableItemFileDeserializer,
          new DialogExchangeUserResults().MergeableItemFileDeserializer, new ApolinarCustomData().MergeableItemFileDeserializer })
        {
          // The corrupt file is written again on each pass because a failed read moves it aside.
          File.WriteAllText(dir.File("corrupt.dat"), "not protobuf");
          Assert.Null(open(dir.File("corrupt.dat")));
        }
      }
    }

    [Fact]
    public void ImmersionProjectCountsBlocksTimeAndPauses()
    {
      using (var dir = new TempFolder())
      {
        var start = new DateTime(2026, 1, 5, 9, 0, 0);
        var project = new ImmersionProject("member") { BlockSize = 2, BlockCommitment = 3 };
        project.AddBlockEntry(Entry(start, 40, ImmersionActivity.VideoUnderstand));
        project.AddBlockEntry(Entry(start.AddDays(1), 40, ImmersionActivity.CreativeJournalSpeaking));
        project.AddBlockEntry(Entry(start.AddDays(10), 50, ImmersionActivity.Periquete));

        // For a block size of 2 the block length is 60 minutes.
        Assert.Equal(60, project.GetBlockSizeInMinutes());
        // The entries total 130 minutes; at 60 minutes a block that makes two finished blocks, and
        // the current block index is also 2.
        Assert.Equal(2, project.CalculateNumBlocksCompleted(out var current));
        Assert.Equal(2, current);
        // The same 130 minutes counted as fractional blocks of 60 gives 130 / 60, that is 2 plus
        // 10 / 60.
        Assert.Equal(2 + 10 / 60.0, project.CountNumBlocksCompleted(60, start, start.AddDays(30)), 3);
        Assert.Equal(130, project.GetTotalActivityMinutes());
        // Only active activities give 90 minutes, so one 40 minute entry is left out while the
        // other and the 50 minute one count.
        Assert.Equal(90, project.GetTotalActivityMinutes(activeActivitiesOnly: true));
        Assert.Equal(ImmersionActivityType.Dynamic, project.GetImmersionActivityType(ImmersionActivity.CreativeJournalSpeaking));
        Assert.Equal(24, project.GetRecommendedNumWordsToCapture(60));

        var firstBlock = project.GetEntriesForBlock(0);
        // The first block holds two entries but 60 minutes, so the day-two entry is split across
        // the block boundary.
        Assert.Equal(2, firstBlock.Entries.Count);
        Assert.Equal(60, firstBlock.GetTime().TotalMinutes);
        Assert.Equal(start, firstBlock.GetStart());
        var secondBlock = project.GetEntriesForBlock(1);
        // The second block runs from the day-two entry to the day-ten entry; that gap yields one
        // pause of 8 days.
        Assert.Equal(8, secondBlock.CalcCummulativePauseDays(out var pauses));
        Assert.Single(pauses);
        // Both entries of the first block count, though it starts at nine.
        Assert.Equal(80 / 60.0, project.GetBlockRatePerWeek(0, 0, 1), 3);
        var farAhead = new ImmersionBlock();
        farAhead.Entries.Add(Entry(DateTime.Now.AddYears(11), 30, ImmersionActivity.Audio));
        // An entry eleven years ahead gives a calendar time of zero.
        Assert.Equal(TimeSpan.Zero, farAhead.GetCalendarTime());

        project.Save(dir.File("p.ip"));
        var back = ImmersionProject.Open(dir.File("p.ip"));
        Assert.Equal(project.Id, back.Id);
        Assert.Equal(3, back.Entries.Count);
        Assert.Equal(ImmersionActivity.CreativeJournalSpeaking, back.Entries[1].Activity);

        var range = new EntryDateRange(EntryDateRange.GetDateRange(start, 75, false));
        Assert.True(range.EnteredInRealTime);
        Assert.Equal(start.AddMinutes(75), range.End);
        // The string form joins the ISO start, the minutes padded to three digits (075) and a
        // trailing r.
        Assert.Equal("2026-01-05T09:00:00075r", range.ToString());
      }
    }

    [Fact]
    public void EnjoymentSummaryAsksWhenRatingsArePoor()
    {
      var start = new DateTime(2026, 2, 1, 8, 0, 0);
      var project = new ImmersionProject("member") { BlockSize = 1 };
      // Eight unrated entries leave the user unasked for a while, yet that alone does not trigger
      // a request.
      for (int i = 0; i < 8; i++)
        project.AddBlockEntry(Entry(start.AddHours(i), 10, ImmersionActivity.VideoCorrelate));
      var summary = project.GetEnjoymentRatingSummary();
      Assert.True(summary.UserHasntBeenAskedForRatingInAWhile());
      Assert.False(summary.RequestUserEnjoymentRatingNow());

      // Three rated entries follow: 0.2, 0.5 and 0.7. The last one, 0.7, becomes
      // LastEnjoymentRating, and with these ratings a request is due now.
      project.AddBlockEntry(Entry(start.AddHours(9), 10, ImmersionActivity.VideoCorrelate, 0.2));
      project.AddBlockEntry(Entry(start.AddHours(10), 10, ImmersionActivity.Audio, 0.5));
      project.AddBlockEntry(Entry(start.AddHours(11), 10, ImmersionActivity.Apolinar, 0.7));
      summary = project.GetEnjoymentRatingSummary();
      Assert.Equal(0.7, summary.LastEnjoymentRating);
      Assert.False(summary.UserHasntBeenAskedForRatingInAWhile());
      Assert.True(summary.RequestUserEnjoymentRatingNow());
      // Ratings rising from 0.2 to 0.7 over the last three count as TrendingDown.
      Assert.Equal(RatingTrend.TrendingDown, summary.GetRatingTrend(3));
      // Ranges by value: 0.15 is PureEnjoyment, 0.8 is InsufficientEnjoyment and 0.05 falls below
      // every range.
      Assert.Equal(EnjoymentRatingRange.PureEnjoyment, EnjoymentRatingSummary.GetRange(0.15));
      Assert.Equal(EnjoymentRatingRange.InsufficientEnjoyment, EnjoymentRatingSummary.GetRange(0.8));
      Assert.Equal(EnjoymentRatingRange.None, EnjoymentRatingSummary.GetRange(0.05));
    }

    [Fact]
    public void DefinitionIdsAreBuiltAndParsedBack()
    {
      var parent = DefinitionIDParser.GetFormattedParentString("to speak", "hablar", "hablar", "v");
      // A parent id is a bracketed P header, then the part of speech and term in braces split by
      // %, then the definition and term split by " | ".
      Assert.Equal("[P000&000&000]{v%hablar}to speak | hablar", parent);
      var parsedParent = new DefinitionIDParser(parent);
      Assert.True(parsedParent.IsParent);
      Assert.Equal("hablar", parsedParent.Term);
      Assert.Equal("v", parsedParent.PartOfSpeechAbreviation);

      var child = DefinitionIDParser.GetFormattedChildString("Hablo español", "I speak Spanish");
      var parsedChild = new DefinitionIDParser(child);
      Assert.True(parsedChild.IsChild);
      Assert.Equal("Hablo español | I speak Spanish", parsedChild.DefinitionText);
      Assert.True(DefinitionIDParser.IsKnownFormat(child));
      Assert.False(DefinitionIDParser.IsKnownFormat("plain"));
      // Text that is not in a known id format counts as foreign.
      Assert.True(parsedChild.ItIsForeign("plain"));
      parsedChild.UpdateDefinitionText("Hablas");
      Assert.Equal("Hablas", parsedChild.DefinitionText);
    }

    [Fact]
    public void FlashcardImportsPackAndCompare()
    {
      var file = new FlashcardDataImportFile { Base64Filename = "bmFtZQ==", Base64Data = "ZGF0YQ==", LocalFiletimeAsUTC = 42, FileType = FlashcardDataImportFile.KindleFileType };
      var package = new FlashcardsDataImportPackage { UserName = "ana" };
      package.ImportFiles.Add(file);
      package.ImportFiles.Add(new FlashcardDataImportFile { Base64Filename = "eA==", Base64Data = "eQ==", LocalFiletimeAsUTC = 99, FileType = FlashcardDataImportFile.VoicesFileType });
      // The S3 item name is the user name and the latest file time among the imports, split by a
      // colon: times 42 and 99 give ":99".
      Assert.Equal("ana:99", package.GetS3ItemName());
      Assert.Equal(99, FlashcardsDataImportPackage.ParseLatestFiletimeFromName(package.GetS3ItemName()));

      var back = new FlashcardsDataImportPackage();
      // The package data round-trips: both files come back in order, and the latest file time is
      // recovered as 99.
      back.SetPropertiesFromS3Data(package.GetS3Data());
      Assert.Equal(2, back.ImportFiles.Count);
      Assert.Equal("ZGF0YQ==", back.ImportFiles[0].Base64Data);
      Assert.Equal(99, back.LatestLocalFiletimeAsUTC);

      var now = DateTime.UtcNow;
      // CompareTimes checks a DateTime against raw ticks; one tick either way changes the result.
      Assert.Equal(FlashcardsDataImportPackage.TicksTimeCompare.Same, FlashcardsDataImportPackage.CompareTimes(now, now.Ticks));
      Assert.Equal(FlashcardsDataImportPackage.TicksTimeCompare.FirstIsEarlier, FlashcardsDataImportPackage.CompareTimes(now, now.Ticks + 1));
      Assert.Equal(FlashcardsDataImportPackage.TicksTimeCompare.FirstIsLater, FlashcardsDataImportPackage.CompareTimes(now, now.Ticks - 1));
    }

    [Fact]
    public void DecksCardsAndDefinitions()
    {
      using (var dir = new TempFolder())
      {
        var meaning = WordDefinition.SetFirstExample("Hablo", "I speak", WordDefinition.SetDefinition("to speak; to talk", null));
        meaning.PartOfSpeech = DictionaryResultType.Verb;
        var card = new Card { Text = "hablar" };
        card.WordMeanings.Add(meaning);
        // The definition holds two senses separated by a semicolon, and the estimate is 2.
        Assert.Equal(2, card.GetDefinitionCountEstimate());
        Assert.Equal("to speak; to talk", card.GetDefinition());
        Assert.Equal("I speak", card.GetFirstExample(getTranslation: true));
        Assert.True(card.HasExamples());
        Assert.Equal(new[] { "Hablo", "I speak" }, WordDefinition.GetFirstExample(meaning));
        Assert.Equal("to speak; to talk", WordDefinition.GetDefinition(meaning));

        var deck = new ShallowDeck();
        deck.Cards.Add(card);
        // The deck is saved with the general protobuf helper and read back through
        // ShallowDeck.Open; the card's definition and part of speech survive the trip.
        DataHelpers.ProtoBufSave(dir.File("deck.dat"), deck);
        var backDeck = ShallowDeck.Open(dir.File("deck.dat"));
        Assert.Equal("to speak; to talk", backDeck.FindCardById(card.Id).GetDefinition());
        Assert.Equal(DictionaryResultType.Verb, backDeck.FindCardById(card.Id).WordMeanings.Single().PartOfSpeech);
        Assert.Null(backDeck.FindCardById("none"));
        // An empty deck gives no cards, and none for phrases however many times it is asked.
        Assert.Empty(new ShallowDeck().GetCardsForPuzzleApp(3));
        // An empty deck draws in one call out of three.
        for (var i = 0; i < 30; i++)
          Assert.Empty(new ShallowDeck().GetPhraseCardsForPuzzleApp(2));

        var items = new DefinitionItems();
        items.Items.Add(new DefinitionItem("hablar", "Hablo"));
        Assert.Equal(new[] { "Hablo" }, items.GetExamples());
        Assert.True(NewWordItem.IsAPhrase("uno dos tres"));
        // A new word counts as defined only once it has an example.
        Assert.False(new NewWordItem { Value = "hablar" }.IsDefined);
        Assert.True(new NewWordItem { Value = "hablar", Example = "Hablo" }.IsDefined);

        var added = new FlashcardAdded { Start = new DateTime(2026, 1, 1, 10, 0, 0), End = new DateTime(2026, 1, 1, 10, 1, 0) };
        // One minute from start to end gives 60 seconds; an hour is cut to the allotted maximum.
        Assert.Equal(60, added.GetSecondsToAdd());
        added.End = added.Start.AddHours(1);
        Assert.Equal(FlashcardAdded.MaxAllottedTimeInSecondsToAddCard, added.GetSecondsToAdd());
      }
    }

    [Fact]
    public void LorreZoExchangesAndResults()
    {
      using (var dir = new TempFolder())
      {
        var exchange = new DialogExchange(true) { InitiatingPhrase = "¿Qué tal?", Response = "Bien", Context = "Saludo", FalseItems = { "Mal", "No" } };
        exchange.Configuration.Region = SpanishColloquialRegion.Spain;
        exchange.Configuration.SecondPersPlural = ApolinarDataItem.SecondPersonPlural.Vosotros;
        Assert.True(exchange.IsPlayable());
        // Codified lists the region and second-person plural by full name, each followed by ", ";
        // SortString uses short forms with trailing padding.
        Assert.Equal("Spain, Vosotros, ", exchange.Configuration.Codified);
        Assert.Equal("Es, Vos,   ", exchange.Configuration.SortString);

        var clone = exchange.Copy();
        // A copy gets a new id beginning "Cloned:", so a changed copy is reported as different,
        // with the changed property named between bars.
        Assert.StartsWith("Cloned:", clone.Id);
        clone.Response = "Muy bien";
        Assert.True(exchange.IsDifferent(clone, out var diffs));
        Assert.Contains(diffs, d => d.StartsWith("|Response|"));

        var collection = new DialogExchangeCollection();
        Assert.True(collection.CanAddExchange(exchange, out _));
        collection.Exchanges.Add(exchange);
        // The collection refuses the same exchange twice and also refuses its clone, with a
        // message that names the clone.
        Assert.False(collection.CanAddExchange(exchange, out _));
        Assert.False(collection.CanAddExchange(clone, out var msg));
        Assert.Contains("Clone", msg);
        Assert.Equal(0, collection.FindDialogExchangeIndex(exchange.Id));

        var items = new DialogExchangeItemsCollection();
        var falseItem = exchange.ExtractFalseResponseItem();
        Assert.True(items.CanAddItem(falseItem, out _));
        var heard = 0;
        falseItem.PropertyChanged += (sender, args) => heard++;
        // Changing a copy of the item raises no PropertyChanged on the original, so the copy does
        // not share its values.
        falseItem.Copy().Response = "Fatal";
        Assert.Equal(0, heard);

        var results = new DialogExchangeUserResults();
        results.Counts.Add(new DialogExchangeCount { ExchangeId = exchange.Id, Count = 3 });
        results.Save(dir.File("results.dat"));
        var saved = DialogExchangeUserResults.Open(dir.File("results.dat"));
        Assert.Equal(3, saved.FindExchangeCount(exchange.Id).Count);

        var local = new DialogExchangeUserResults();
        local.Counts.Add(new DialogExchangeCount { ExchangeId = exchange.Id, Count = 1 });
        // The saved results with a count of 3 are merged into local results with a count of 1 for
        // the same exchange, and the count becomes 3.
        local.Merge(local.MergeableItemDeserializer(DataHelpers.Base64EncodeFile(dir.File("results.dat"))), out var message);
        Assert.Equal(3, local.FindExchangeCount(exchange.Id).Count);
        Assert.Contains("merged", message);

        var history = new LorreZoHistorySet();
        // Viewing the same exchange twice gives one record with a view count of 2, and the
        // reopened set is at version 10000.
        history.AddExchangeView("x");
        history.AddExchangeView("x");
        history.Save(dir.File("history.dat"));
        var backHistory = LorreZoHistorySet.Open(dir.File("history.dat"));
        Assert.Equal(10000, backHistory.Version);
        Assert.Equal(2, backHistory.ExchangesViewed.Single().ViewCount);
        Assert.True(backHistory.Contains("x"));
      }
    }

    [Fact]
    public void ApolinarCustomDataAddsSavesAndMerges()
    {
      using (var dir = new TempFolder())
      {
        // The id drops punctuation, accents and spaces and lowers the case.
        Assert.Equal("quetal", ApolinarSourceData.GetIdFromPhrase("¿Qué tal?"));
        var data = (ApolinarCustomData)new ApolinarCustomData().MergeableItemFileDeserializer(dir.File("custom.dat"));
        Assert.Equal(TransportPackage.MinimumVersionNumber, data.VersionNumber);
        Assert.True(data.AddItem(new ApolinarDataItem { Phrase = "¿Qué tal?", Translation = "How are you?" }));
        // "Que tal" reduces to the same id as the phrase already added, so AddItem refuses it.
        Assert.False(data.AddItem(new ApolinarDataItem { Phrase = "Que tal" }));
        data.Save(dir.File("custom.dat"));

        // The reopened data holds one item; index 5 is out of range and gives null, not an
        // exception.
        var cloud = ApolinarCustomData.Open(dir.File("custom.dat"));
        Assert.Equal("How are you?", cloud.GetItem(0).Translation);
        Assert.Null(cloud.GetItem(5));
        cloud.AddItem(new ApolinarDataItem { Phrase = "Hasta luego" });

        var local = new ApolinarCustomData();
        // Merging the cloud copy into empty local data brings in both phrases, and the message
        // starts with that count.
        local.Merge(cloud, out var message);
        Assert.Equal(2, local.Items.Count);
        Assert.StartsWith("2 custom Apolinar phrases", message);

        var history = new ApolinarHistorySet();
        history.AddCardView("quetal");
        history.Save(dir.File("h.dat"));
        Assert.True(ApolinarHistorySet.Open(dir.File("h.dat")).Contains("quetal"));
      }
    }

    [Fact]
    public void MemberAndAccountData()
    {
      using (var dir = new TempFolder())
      {
        var meta = new MemberMetaData { UserId = "ana", City = "Madrid", Level = 3 };
        meta.Save(dir.File("meta.dat"));
        var back = MemberMetaData.Open(dir.File("meta.dat"));
        // InstancesDiffer compares field by field: a change to either City or PhoneNumber shows a
        // difference, and a null argument throws.
        Assert.False(meta.InstancesDiffer(back));
        var copy = back.GetCopy();
        copy.City = "Lima";
        Assert.True(back.InstancesDiffer(copy));
        copy = back.GetCopy();
        copy.PhoneNumber = "555 0100";
        Assert.True(back.InstancesDiffer(copy));
        Assert.Throws<ArgumentNullException>(() => meta.InstancesDiffer(null));
      }

      var token = new AccountRequestToken("17", AccountRequestToken.AdminRequest);
      // The token's string form parses back to the member id, with AdminRequest read as
      // ADMINREQUEST.
      var parsed = AccountRequestToken.FromToken(token.ToString());
      Assert.Equal("17", parsed.MemberPressId);
      Assert.Equal("ADMINREQUEST", parsed.UserName);
      // Text that cannot be parsed as a token gives null.
      Assert.Null(AccountRequestToken.FromToken("%%"));

      var account = new DesktopMembershipAccount { Status = DesktopMembershipAccount.STATUS_PAUSED };
      // A paused account still counts as active.
      Assert.True(account.IsActive);
      Assert.True(account.IsPaused);
      // Setting a status that is not one of the known constants throws ArgumentNullException.
      Assert.Throws<ArgumentNullException>(() => account.Status = "unknown");
      // Group ids 2 and 61 map to enabled; 9 and null map to stopped.
      Assert.Equal(DesktopMembershipAccount.STATUS_ENABLED, DesktopMembershipAccount.GetMembershipStatusFromGroupId("2"));
      Assert.Equal(DesktopMembershipAccount.STATUS_ENABLED, DesktopMembershipAccount.GetMembershipStatusFromGroupId("61"));
      Assert.Equal(DesktopMembershipAccount.STATUS_STOPPED, DesktopMembershipAccount.GetMembershipStatusFromGroupId("9"));
      Assert.Equal(DesktopMembershipAccount.STATUS_STOPPED, DesktopMembershipAccount.GetMembershipStatusFromGroupId(null));

      // Base64 round-trips non-ASCII text such as ñ.
      Assert.Equal("año", MembershipCore.Base64Decode(MembershipCore.Base64Encode("año")));
      // The one bucket named here is in USEast1; every other name falls back to USWest2.
      Assert.Equal(Amazon.RegionEndpoint.USEast1, MembershipCore.GetBucketRegion("dorretor-installs"));
      Assert.Equal(Amazon.RegionEndpoint.USWest2, MembershipCore.GetBucketRegion("anything-else"));

      // Zoom changes are pairs split by |, each holding a name and a value split by ^;
      // CreateZoomString rebuilds the same string.
      var zooms = ZoomItem.ParseZoomChanges("a^120|b^400");
      Assert.Equal("120%", zooms[0].Name);
      Assert.Equal("300%", zooms[1].Name);
      Assert.Equal("a^120|b^400", new ZoomItem().CreateZoomString(zooms));

      // A CreativeJournalDialog cannot be built under Mono (its player settings hold a WPF Brush): only the names run.
      var name = CreativeJournalDialog.GetEncodedNameFromReadableName("¿Dónde está?/+");
      // The encoded name contains no '/', and decoding restores the readable name exactly.
      Assert.DoesNotContain("/", name);
      Assert.Equal("¿Dónde está?/+", CreativeJournalDialog.GetReadableName(name));
      // With a length of 3, only the first three characters survive encoding.
      Assert.Equal("abc", CreativeJournalDialog.GetReadableName(CreativeJournalDialog.GetEncodedNameFromReadableName("abcdef", 3)));
    }
  }
}
